/*
 * Borderless splash form that runs the whole startup sequence synchronously from OnShown and then
 * closes itself. It shows a status line, and on first run (no language chosen) it unlocks the
 * device and asks for a language. It logs startup details and shows the disclaimer modally until
 * it has been accepted. Lime is both the back colour and the transparency key, so lime pixels
 * become see-through around the splash image. The Load handler sizes the form to that image.
 */
using System;
using System.Windows.Forms;
using System.IO;
using PRITEDEX.Freedom.Domain;
using Garvelin.Common;
using Garvelin.Components.Common;
using PRITEDEX.Freedom.Settings;
using PRITEDEX.Freedom.Service;
using Garvelin.Security;

namespace PRITEDEX.Freedom.Desktop.UI
{
    public class SplashScreen : Form
    {
        private IMainThreadDispatcher _mainThreadDispatcher;

        public SplashScreen()
        {
            _mainThreadDispatcher = UIContext.Actx.GetService<IMainThreadDispatcher>(false);

            // The relative path is resolved against the working directory. If the file is missing,
            // the form keeps its designer size and its lime, transparent background.
            if ( File.Exists( @"Images\Splash.png" ) )
            {
                this.BackgroundImage = System.Drawing.Image.FromFile( @"Images\Splash.png" );
            }
      
            InitializeComponent();

            // Replaces the designer's Snow text colour with the theme colour. This must follow
            // InitializeComponent, which would otherwise overwrite it.
            lblMessage.ForeColor = Garvelin.Desktop.Controls.GarvelinTheme.SplashTextColour;
        }

        private void ShowMessage( string message )
        {
            // Appends " ..." unless the text already ends with it, so "Loading" shows as "Loading
            // ..." and "Loading ..." is left as it is.
            lblMessage.Text = message = message + ( message.EndsWith( " ..." ) ? string.Empty : " ..." );

            // Startup work blocks the UI thread, so pumping messages here lets the label repaint
            // before the next step.
            Application.DoEvents();
        }

        protected override void OnShown( EventArgs e )
        {
            base.OnShown( e );

            // Pumps pending paint messages so the splash is drawn before any blocking startup work
            // begins.
            Application.DoEvents();

            ShowMessage( VocabularyService.Instance.GetText( "Splash.Application" ) );

            // Runs on the UI thread and returns only after any modal dialogs close. The splash
            // therefore stays up behind them until Close.
            StartApplication();

            Close();
        }

        private void StartApplication()
        {
            // An unset language is the test for first-run mode.
            if (DesktopSettings.Current.Language == LanguageCode.NotSelected)
            {
                Logging.Instance.LogInformation("Application in first run mode...");

                SecurityService.UnlockDevice();

                Logging.Instance.LogVerbose("Asking user for language choice");
                // The using block disposes the dialog once ShowDialog returns.
                using (var languageForm = new LanguageSelectionForm())
                {
                    languageForm.ShowDialog();
                }

                Logging.Instance.LogVerbose("Launching registration process...");
            }

            // These log lines run on every start, whether or not first-run mode ran.
            Logging.Instance.LogInformation("Application is licenced...");
            Logging.Instance.LogVerbose("Launching application...");
            Logging.Instance.LogVerbose("User Data Location is " + SystemSettings.Current.UserDirectory);


            // Modal, so it stays until the user closes it; once accepted it is not shown again.
            if (string.IsNullOrEmpty(DesktopSettings.Current.DisclaimerAccepted))
                new DisclaimerForm().ShowDialog(this);
        }

      

        public bool ShouldRestartApplication { get; private set; }

        /// <summary>
        /// Matches the form to the background image's size. With no image, the designer's 497x280
        /// client size stands.
        /// </summary>
        private void SplashScreen_Load(object sender, EventArgs e)
        {
            if (BackgroundImage != null)
            {
                Width = BackgroundImage.Width;
                Height = BackgroundImage.Height;
            }
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label lblMessage;
        private System.Windows.Forms.ProgressBar _downloadProgressBar;
        private System.Windows.Forms.Button btnCancelDownload;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SplashScreen));
            this.lblMessage = new System.Windows.Forms.Label();
            this._downloadProgressBar = new System.Windows.Forms.ProgressBar();
            this.btnCancelDownload = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblMessage
            // 
            this.lblMessage.BackColor = System.Drawing.Color.Transparent;
            this.lblMessage.CausesValidation = false;
            this.lblMessage.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblMessage.ForeColor = System.Drawing.Color.Snow;
            this.lblMessage.Location = new System.Drawing.Point(12, 191);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new System.Drawing.Size(473, 22);
            this.lblMessage.TabIndex = 1;
            this.lblMessage.Text = "...";
            this.lblMessage.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // SplashScreen
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Lime;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.ClientSize = new System.Drawing.Size(497, 280);
            this.Controls.Add(this.btnCancelDownload);
            this.Controls.Add(this._downloadProgressBar);
            this.Controls.Add(this.lblMessage);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "SplashScreen";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.TransparencyKey = System.Drawing.Color.Lime;
            this.Load += new System.EventHandler(this.SplashScreen_Load);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
