/*
 * Shows the configured news page in an embedded browser, with a close button and a checkbox that
 * controls whether news is shown at startup. The checkbox starts from DesktopSettings, and each
 * later change is written back and saved at once.
 */
using Garvelin.Desktop.Common.Extensions;
using Garvelin.Desktop.Controls;
using PRITEDEX.Freedom.Settings;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;

namespace PRITEDEX.Freedom.Desktop.UI
{
	public class GarvelinHttpNewsForm : GarvelinBasicForm
	{
        private WebBrowserPlus _webBrowser;
        private IContainer components;
        private Panel _pnlMenuButtons;
        private PRITEDEX.Freedom.Desktop.UI.UserControls.GarvelinCheckBox _ckDisplayNewsAtStartup;
        private GarvelinButton _btnClose;
        private Panel _pnlWebBrowser;

        public GarvelinHttpNewsForm()
		{
			this.InitializeComponent();

			_btnClose.Click += delegate
			{
				Close();
			};

			_ckDisplayNewsAtStartup.Checked = true;
			_ckDisplayNewsAtStartup.Checked = DesktopSettings.Current.ShowNewsAtStartup;

			// This handler is attached only after the stored value is loaded, so loading it does
			// not trigger a save.
			_ckDisplayNewsAtStartup.CheckedChanged += delegate
			{
				SaveStartupState(_ckDisplayNewsAtStartup.Checked);
			};

            // The browser is created here rather than in InitializeComponent and fills its panel,
            // which sits above the docked bottom button panel.
            _webBrowser = new WebBrowserPlus()
            {
                Dock = DockStyle.Fill,
                AllowNewWindows = true
            };
            _pnlWebBrowser.Controls.Add(_webBrowser);
            _webBrowser.LoadUrl(SystemSettings.Current.HttpNewsUrl);
        }

        void _webKitBrowser_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            var newsAddress = SystemSettings.Current.HttpNewsUrl;

            if (e.Url.ToString() != newsAddress)
            {
                if (e.Url.IsAbsoluteUri &&
                    (e.Url.Scheme == Uri.UriSchemeHttp || e.Url.Scheme == Uri.UriSchemeHttps))
                {
                    using (var process = new Process())
                    {
                        process.StartInfo.FileName = e.Url.AbsoluteUri;
                        process.Start();
                    }
                }

                _webBrowser.LoadUrl(newsAddress);
            }
        }

        

		/// <summary>
		/// Saves the settings immediately, so the choice persists without any further step.
		/// </summary>
		void SaveStartupState(bool showNewsAtStartup)
		{
			DesktopSettings.Current.ShowNewsAtStartup = showNewsAtStartup;
			DesktopSettings.Current.Save();
		}


		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
            this._pnlMenuButtons = new System.Windows.Forms.Panel();
            this._ckDisplayNewsAtStartup = new PRITEDEX.Freedom.Desktop.UI.UserControls.GarvelinCheckBox();
            this._btnClose = new Garvelin.Desktop.Controls.GarvelinButton();
            this._pnlWebBrowser = new System.Windows.Forms.Panel();
            this._pnlMenuButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // _pnlMenuButtons
            // 
            this._pnlMenuButtons.Controls.Add(this._ckDisplayNewsAtStartup);
            this._pnlMenuButtons.Controls.Add(this._btnClose);
            this._pnlMenuButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this._pnlMenuButtons.Location = new System.Drawing.Point(0, 385);
            this._pnlMenuButtons.Name = "_pnlMenuButtons";
            this._pnlMenuButtons.Size = new System.Drawing.Size(708, 43);
            this._pnlMenuButtons.TabIndex = 0;
            // 
            // _ckDisplayNewsAtStartup
            // 
            this._ckDisplayNewsAtStartup.AutoSize = true;
            this._ckDisplayNewsAtStartup.Location = new System.Drawing.Point(12, 15);
            this._ckDisplayNewsAtStartup.Name = "_ckDisplayNewsAtStartup";
            this._ckDisplayNewsAtStartup.Size = new System.Drawing.Size(190, 17);
            this._ckDisplayNewsAtStartup.TabIndex = 1;
            this._ckDisplayNewsAtStartup.Text = "Display news from Garvelin at startup";
            this._ckDisplayNewsAtStartup.UseVisualStyleBackColor = true;
            // 
            // _btnClose
            // 
            this._btnClose.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(234)))), ((int)(((byte)(239)))));
            this._btnClose.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this._btnClose.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._btnClose.ForeColor = System.Drawing.SystemColors.WindowText;
            this._btnClose.Location = new System.Drawing.Point(598, 7);
            this._btnClose.Name = "_btnClose";
            this._btnClose.Size = new System.Drawing.Size(100, 31);
            this._btnClose.TabIndex = 0;
            this._btnClose.Text = "GarvelinHttpNewsForm._btnClose";
            this._btnClose.UseVisualStyleBackColor = false;
            // 
            // _pnlWebBrowser
            // 
            this._pnlWebBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this._pnlWebBrowser.Location = new System.Drawing.Point(0, 0);
            this._pnlWebBrowser.Name = "_pnlWebBrowser";
            this._pnlWebBrowser.Size = new System.Drawing.Size(708, 385);
            this._pnlWebBrowser.TabIndex = 1;
            // 
            // GarvelinHttpNewsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(708, 428);
            this.Controls.Add(this._pnlWebBrowser);
            this.Controls.Add(this._pnlMenuButtons);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ForeColor = System.Drawing.SystemColors.WindowText;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "GarvelinHttpNewsForm";
            this.Text = "GarvelinHttpNewsForm";
            this._pnlMenuButtons.ResumeLayout(false);
            this._pnlMenuButtons.PerformLayout();
            this.ResumeLayout(false);

		}
	}
}
