/*
 * A sizable settings dialog that builds one tab for each of four settings objects and fills each
 * tab with an input field for every enum, text or number setting. All four objects are saved when
 * the form closes, however it is closed. If the application language differs from the one read at
 * construction, the user is told and the application restarts.
 */
using Garvelin.Desktop.Controls;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PRITEDEX.Freedom.Settings;
using PRITEDEX.Freedom.Service;
using PRITEDEX.Freedom.Domain;

namespace PRITEDEX.Freedom.Desktop.UI
{
    public class SettingsForm : GarvelinBasicForm
    {
        private readonly VocabularyService _vocab;
        /// <summary>
        /// Captured at construction so OnFormClosed can tell whether the saved settings changed the
        /// language.
        /// </summary>
        private readonly LanguageCode _currentLanguageCode;
        private System.ComponentModel.IContainer components;
        private TabControl _tcSettings;
        private Panel _pnlSettings;
        private Panel _pnlButtons;
        private FlowLayoutPanel _flpButtons;
        private Button _btnOK;
        /// <summary>
        /// Filled by AddTab and read by SaveSettings, so only objects that got a tab are saved.
        /// </summary>
        private readonly List<SettingsBase> _settingsList = new List<SettingsBase>();

        public SettingsForm()
        {
            InitializeComponent();
            _vocab = VocabularyService.Instance;
            _currentLanguageCode = ApplicationSettings.Current.Language;
        }

        private void SetupGUI()
        {
            _btnOK.Text = _vocab.GetText("OK");
        }

        private void _frmFastPlanSettings_Load(object sender, EventArgs e)
        {
            Name = "FastPlanSettings";

            SetupGUI();

            AddTab(DesktopSettings.Current);
            AddTab(DisplaySettings.Current);
            AddTab(UnitSettings.Current);
            AddTab(SidebarSettings.Current);
        }

        void AddTab(SettingsBase s)
        {
            var newTab = new TabPage();
            var container = new GarvelinSettingsControl();
            var userSettingList = new List<UserSetting>(s.GetUserSettings());

            _settingsList.Add(s);

            // The tab caption is looked up in the vocabulary with the settings object's full type
            // name as the key.
            newTab.Text = _vocab.GetText(s.GetType().ToString());
            _tcSettings.TabPages.Add(newTab);
            newTab.Controls.Add(container);
            container.Dock = DockStyle.Fill;

            // TabIndex counts down from the number of settings, so three supported settings get 3,
            // 2 and 1. Settings of other types get no field and use up no number.
            var tabIndex = userSettingList.Count;
            userSettingList.ForEach(setting => {
                UserControl newControl = null;

                if (setting is EnumUserSetting) {
                    newControl = new GarvelinEnumInputField(setting as EnumUserSetting, s.OverideSettingNameKey(setting.Name));
                }
                else if (setting is TextUserSetting) {
                    newControl = new GarvelinTextInputField(setting as TextUserSetting, s.OverideSettingNameKey(setting.Name));
                }
                else if (setting is NumberUserSetting) {
                    newControl = new GarvelinNumericInputField(setting as NumberUserSetting, s.OverideSettingNameKey(setting.Name));
                }

                if (newControl != null) {
                    newControl.TabIndex = tabIndex--;
                    container.AddControl(newControl);
                }
            });
        }

        private void SaveSettings()
        {
            foreach (var setting in _settingsList) {
                setting.Save();
            }
        }

        private void _btnOK_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Saving on FormClosing covers both the OK button and closing the window any other way.
        /// </summary>
        private void FastPlanSettingsForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            SaveSettings();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);

            // The comparison runs after the save in FormClosing, so a language changed on this
            // form triggers the restart.
            if (_currentLanguageCode != ApplicationSettings.Current.Language) {
                GarvelinMessageBox.Show(this, "FastPlanSettings.LanguageChangedMessage", MessageBoxButtons.OK);

                Application.Restart();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            _tcSettings = new TabControl();
            _pnlSettings = new Panel();
            _pnlButtons = new Panel();
            _flpButtons = new FlowLayoutPanel();
            _btnOK = new Button();
            _pnlSettings.SuspendLayout();
            _pnlButtons.SuspendLayout();
            _flpButtons.SuspendLayout();
            SuspendLayout();
            // 
            // _tcSettings
            // 
            _tcSettings.Dock = DockStyle.Fill;
            _tcSettings.Location = new Point(0, 0);
            _tcSettings.Name = "_tcSettings";
            _tcSettings.SelectedIndex = 0;
            _tcSettings.Size = new Size(418, 436);
            _tcSettings.TabIndex = 0;
            // 
            // _pnlSettings
            // 
            _pnlSettings.BorderStyle = BorderStyle.Fixed3D;
            _pnlSettings.Controls.Add(_tcSettings);
            _pnlSettings.Dock = DockStyle.Fill;
            _pnlSettings.Location = new Point(6, 6);
            _pnlSettings.Name = "_pnlSettings";
            _pnlSettings.Size = new Size(422, 440);
            _pnlSettings.TabIndex = 1;
            // 
            // _pnlButtons
            // 
            _pnlButtons.Controls.Add(_flpButtons);
            _pnlButtons.Dock = DockStyle.Bottom;
            _pnlButtons.Location = new Point(6, 446);
            _pnlButtons.Name = "_pnlButtons";
            _pnlButtons.Size = new Size(422, 32);
            _pnlButtons.TabIndex = 2;
            // 
            // _flpButtons
            // 
            _flpButtons.Controls.Add(_btnOK);
            _flpButtons.Dock = DockStyle.Fill;
            _flpButtons.FlowDirection = FlowDirection.RightToLeft;
            _flpButtons.Location = new Point(0, 0);
            _flpButtons.Name = "_flpButtons";
            _flpButtons.Size = new Size(422, 32);
            _flpButtons.TabIndex = 0;
            // 
            // _btnOK
            // 
            _btnOK.Location = new Point(344, 3);
            _btnOK.Name = "_btnOK";
            _btnOK.Size = new Size(75, 23);
            _btnOK.TabIndex = 0;
            _btnOK.Text = "OK";
            _btnOK.UseVisualStyleBackColor = true;
            _btnOK.Click += new EventHandler(_btnOK_Click);
            // 
            // SettingsForm
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(434, 484);
            Controls.Add(_pnlSettings);
            Controls.Add(_pnlButtons);
            Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ForeColor = SystemColors.WindowText;
            FormBorderStyle = FormBorderStyle.Sizable;
            MaximizeBox = false;
            MinimizeBox = false;
            MinimumSize = new Size(450, 480);
            Name = "SettingsForm";
            Padding = new Padding(6);
            ShowIcon = false;
            ShowInTaskbar = false;
            Text = "#FastPlanSettingsFormTitle#";
            FormClosing += new FormClosingEventHandler(FastPlanSettingsForm_FormClosing);
            Load += new EventHandler(_frmFastPlanSettings_Load);
            _pnlSettings.ResumeLayout(false);
            _pnlButtons.ResumeLayout(false);
            _flpButtons.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
