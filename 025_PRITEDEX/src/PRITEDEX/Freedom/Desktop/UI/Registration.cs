/*
 * Runs a registration dialog that collects the user's name, email and telephone, shows a machine
 * registration code, and enables activation once a 23-character unlock code is typed. Initialise
 * fills the fields from the saved application settings and the security service. Get Code sends
 * the details and registration code to a web feed service, and Activate saves the details before
 * trying the unlock code. Every way out of the dialog other than a successful activation ends the
 * whole process.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Service;
using PRITEDEX.Freedom.Settings;

using Garvelin.Common;
using Garvelin.Common.SystemReporter;
using Garvelin.Desktop.Controls;
using Garvelin.Security;
using PRITEDEX.Freedom.DataAccess;

namespace PRITEDEX.Freedom.Desktop.UI
{
    public class Registration : GarvelinBasicForm
    {
        private string _unlockCode;
        private string _registrationCode;
        private string PLEASE_ENTER_VALID;
        private string THANKYOU_MSG;
        private string REG_INVALID_DATA_MSG;
        private string REG_INVALID_DATA_TITLE;
        private string ADDRESS;
        private string NUMBER;
        private bool _beingValidated;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.PictureBox picLogo;
        private Garvelin.Desktop.Controls.GarvelinButton _btnActivate;
        private System.Windows.Forms.ErrorProvider error;
        private Garvelin.Desktop.Controls.GarvelinButton _btnCancel;
        private Garvelin.Desktop.Controls.GarvelinButton _btnGetCode;
        private Panel _pnlLogo;
        private Panel _pnlMainHolder;
        private GroupBox _grpUnlockCode;
        private Panel _pnlRegCodeDetails;
        private GarvelinLabel _lblRegCode;
        private TextBox _txtRegCode;
        private GroupBox _grpUserDetails;
        private TextBox _txtRegInst1;
        private GarvelinLabel _lblLastName;
        private GarvelinLabel _lblTel;
        private GarvelinLabel _lblEmail;
        private TextBox _txtTelephone;
        private TextBox _txtEmail;
        private TextBox _txtLastName;
        private TextBox _txtFirstName;
        private GarvelinLabel _lblFirstName;
        private LinkLabel _lnkProblem;
        private TextBox _txtUnlockCode;
        private ToolTip _validationTooltip;
        private Panel _pnlButtons;
        private GarvelinLabel _lblUnlockCode;


        /// <summary>
        /// InitializeComponent must run first, because Initialise writes to the controls it
        /// creates.
        /// </summary>
        public Registration()
        {
            InitializeComponent();

            Initialise();
        }

        private void _firstPresenter_RegistrationProgress(ProgressEventArgs args)
        {

        }

        /// <summary>
        /// Reads the localised message templates into the upper-case fields, copies the saved user
        /// details into the text boxes, and shows the registration code. Activate stays disabled
        /// until ValidateActivationCode sees a full-length code.
        /// </summary>
        public void Initialise()
        {
            var vocabularyService = VocabularyService.Instance;
            PLEASE_ENTER_VALID = vocabularyService.GetText("RegEnterValidConst");
            THANKYOU_MSG = vocabularyService.GetText("RegThankyouMsg");
            REG_INVALID_DATA_MSG = vocabularyService.GetText("RegInvalidDataMsg");
            REG_INVALID_DATA_TITLE = vocabularyService.GetText("RegInvalidDataTitle");
            ADDRESS = vocabularyService.GetText("RegDispAddress");
            NUMBER = vocabularyService.GetText("RegDispNumber");

            _txtFirstName.Text = ApplicationSettings.Current.FirstName;
            _txtLastName.Text = ApplicationSettings.Current.LastName;
            _txtEmail.Text = ApplicationSettings.Current.EmailAddress;
            _txtTelephone.Text = ApplicationSettings.Current.Telephone;
            _btnActivate.Enabled = false;

            _txtFirstName.Focus();

            // Stored in _registrationCode as well, because GetOnlineUnlockCode sends it and
            // ValidateActivationCode compares the typed code with the displayed copy.
            _registrationCode = SecurityService.GetRegistrationCode();
            _txtRegCode.Text = _registrationCode;
        }

        /// <summary>
        /// The trimmed details are saved before the unlock attempt, so they persist even when the
        /// code is rejected. _unlockCode holds the last value formatted by ValidateActivationCode.
        /// </summary>
        private void OnActivateClick(object sender, EventArgs e)
        {
            if (ValidateForm())
            {
                // update the user settings
                ApplicationSettings settings = ApplicationSettings.Current;
                settings.FirstName = _txtFirstName.Text.Trim();
                settings.LastName = _txtLastName.Text.Trim();
                settings.EmailAddress = _txtEmail.Text.Trim();
                settings.Telephone = _txtTelephone.Text.Trim();
                settings.Save();

                if (SecurityService.AttemptUnlock(_unlockCode))
                {
                    // Even after the unlock is accepted, an invalid device check logs the failure,
                    // shows a message and terminates the process instead of returning.
                    if (SecurityService.IsDeviceValid())
                    {
                        GarvelinMessageBox.Show(this, "Registration.Thankyou", MessageBoxButtons.OK);
                        ShouldRestartApplication = true;
                        // Setting DialogResult to OK closes a form shown with ShowDialog, and
                        // OnClosed then skips its exit path. The caller can read
                        // ShouldRestartApplication afterwards.
                        this.DialogResult = DialogResult.OK;
                    }
                    else
                    {
                        //Log it so we know whats happening....
                        Logging.Instance.LogError("Registration Failed - No Error Given");
                        GarvelinMessageBox.Show(this, "An error has occured. Please re-install Fast Plan", MessageBoxButtons.OK);
                        Application.Exit();
                        Environment.Exit(0);
                    }
                }
                else
                {
                    GarvelinMessageBox.Show(this, "Registration.IncorrectUnlockCode", MessageBoxButtons.OK);
                }
            }
        }

        /// <summary>
        /// Checks all four fields instead of stopping at the first failure, so every invalid field
        /// gets its error icon in one pass and valid fields have old errors cleared. Email only
        /// needs to be non-blank and contain an '@'. PLEASE_ENTER_VALID is a format string whose
        /// argument is the field's label text.
        /// </summary>
        private bool ValidateForm()
        {
            bool isValid = true;
            if (_txtFirstName.Text.Trim() == string.Empty)
            {
                error.SetError(_txtFirstName, string.Format(PLEASE_ENTER_VALID, _lblFirstName.Text));
                isValid = false;
            }
            else
            {
                error.SetError(_txtFirstName, string.Empty);
            }
            if (_txtLastName.Text.Trim() == string.Empty)
            {
                error.SetError(_txtLastName, string.Format(PLEASE_ENTER_VALID, _lblLastName.Text));
                isValid = false;
            }
            else
            {
                error.SetError(_txtLastName, string.Empty);
            }
            if (_txtEmail.Text.Trim() == string.Empty || -1 == _txtEmail.Text.IndexOf('@'))
            {
                error.SetError(_txtEmail, string.Format(PLEASE_ENTER_VALID, (_lblEmail.Text + " " + ADDRESS)));
                isValid = false;
            }
            else
            {
                error.SetError(_txtEmail, string.Empty);
            }
            if (_txtTelephone.Text.Trim() == string.Empty)
            {
                error.SetError(_txtTelephone, string.Format(PLEASE_ENTER_VALID, (_lblTel.Text + " " + NUMBER)));
                isValid = false;
            }
            else
            {
                error.SetError(_txtTelephone, string.Empty);
            }
            return isValid;
        }

        /// <summary>
        /// Saves whatever was typed, without validation, and then ends the process. Because the
        /// form's CancelButton is Cancel, pressing Escape takes this path too.
        /// </summary>
        private void OnCancelClick(object sender, EventArgs e)
        {
            // update the settings file if user just cancels out
            ApplicationSettings currentSettings = ApplicationSettings.Current;
            currentSettings.FirstName = _txtFirstName.Text.Trim();
            currentSettings.LastName = _txtLastName.Text.Trim();
            currentSettings.EmailAddress = _txtEmail.Text.Trim();
            currentSettings.Telephone = _txtTelephone.Text.Trim();
            currentSettings.Save();

            Application.Exit();
            Environment.Exit(0);
        }

        /// <summary>
        /// Any close without an OK result, including the title-bar close button, ends the
        /// application. Environment.Exit follows Application.Exit so the process stops even if
        /// other code is still running.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            if (this.DialogResult != DialogResult.OK)
            {
                Application.Exit();
                Environment.Exit(0);
            }
        }

        public bool ShouldRestartApplication { get; private set; }

        /// <summary>
        /// Does nothing further if there is no internet connection: it reveals the unlock-code
        /// group instead. Any exception is logged and Get Code is re-enabled so the user can retry.
        /// </summary>
        private void GetOnlineUnlockCode()
        {
            _btnGetCode.Enabled = false;

            try
            {
                if (!NetworkInfo.IsConnectedToTheInternet())
                {
                    GarvelinMessageBox.Show(this, "Registration.NoInternetConnection", MessageBoxButtons.OK);
                    ShowUnlockCodeGroup();
                    return;
                }

                _btnGetCode.Enabled = false;

                var email = _txtEmail.Text.ToLower().Trim();
                var firstName = _txtFirstName.Text.Trim();
                var lastName = _txtLastName.Text.Trim();

                using (WebFeedServiceConnection feedDataService = new WebFeedServiceConnection())
                {
                    if (feedDataService.CanLogIn())
                    {
                        feedDataService.SendPasswordReminder(email, firstName, lastName, _registrationCode);
                        GarvelinMessageBox.Show(this, "Registration.UnlockCodeObtained", MessageBoxButtons.OK);
                        // Get Code was disabled at the start of this method, so this line also
                        // disables the user details group after a successful request.
                        _grpUserDetails.Enabled = _btnGetCode.Enabled;

                        if (_grpUnlockCode.Visible) _txtUnlockCode.Focus();
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.Instance.LogError("Exception", ex);
                _btnGetCode.Enabled = true;
            }
        }

        /// <summary>
        /// Raises the form to 552 pixels, above its 380-pixel designer client height, to make room
        /// for the group that is hidden at design time.
        /// </summary>
        private void ShowUnlockCodeGroup()
        {
            this.Height = 552;
            _grpUnlockCode.Visible = true;
            GarvelinMessageBox.Show(this, "Registration.ProblemsUnlockingSoftware", MessageBoxButtons.OK);
        }

        private void OnGetCodeClick(object sender, EventArgs e)
        {
            if (ValidateForm())
            {
                GetOnlineUnlockCode();
            }
        }

        /// <summary>
        /// Reentrancy guard. Trimming and formatting assign Text, which raises TextChanged again,
        /// and _beingValidated makes those nested calls return at once.
        /// </summary>
        private void OnUnlockCodeTextChanged(object sender, EventArgs e)
        {
            if (_beingValidated)
                return;

            _beingValidated = true;
            _txtUnlockCode.Text = _txtUnlockCode.Text.Trim();
            ValidateActivationCode(_txtUnlockCode.Text);
            _beingValidated = false;
        }

        private void OnRegistrationLoad(object sender, EventArgs e)
        {
            this.Hide();
            _grpUserDetails.Text = VocabularyService.Instance.GetText("Registration._grpUserDetails");
            _grpUnlockCode.Text = VocabularyService.Instance.GetText("Registration._grpUnlockCode");
            _txtRegInst1.Text = VocabularyService.Instance.GetText("Registration._txtRegInst1");
        }

        /// <summary>
        /// Strips dashes and upper-cases the input, then inserts a dash at index 5, 11 and 17 while
        /// the text is long enough. For example, 20 characters ABCDEFGHIJKLMNOPQRST become
        /// ABCDE-FGHIJ-KLMNO-PQRST, which is 23 characters and enables Activate.
        /// </summary>
        private void ValidateActivationCode(string activationCode)
        {
            _unlockCode = activationCode;

            // A typed code identical to the displayed registration code triggers a localised error
            // tooltip for 4000 ms below the box. The vertical offset adds the main panel height to
            // the box bottom.
            if (_txtRegCode.Text == activationCode)
            {
                _validationTooltip.ToolTipTitle = VocabularyService.Instance.GetText("Registration.TipErrorTitle");
                _validationTooltip.Show(VocabularyService.Instance.GetText("Registration.TipErrorText"),
                    this, new Point(_txtUnlockCode.Left, _txtUnlockCode.Bottom + _pnlMainHolder.Height), 4000);
            }
            else
                _validationTooltip.Hide(this);


            // Counts the caret position in non-dash characters, then moves it one place for each
            // dash inserted at or before it. With 7 characters before the caret, the dash at 5
            // gives 8, the one at 11 does not apply, and the caret ends up after ABCDE-FG.
            int pos = _txtUnlockCode.Text.Substring(0, _txtUnlockCode.SelectionStart).Replace("-", "").Length;
            var textToFormat = activationCode.ToUpper().Replace("-", "");
            for (int i = 5; i < textToFormat.Length && i < 23; i += 6)
            {
                textToFormat = textToFormat.Insert(i, "-");
                if (pos >= i)
                    pos++;
            }
            _txtUnlockCode.Text = textToFormat;
            _txtUnlockCode.SelectionStart = pos;

            // A length of exactly 23 is the only one that enables Activate, and the box turns
            // white then. At any other length it stays salmon, its starting colour.
            _btnActivate.Enabled = (_txtUnlockCode.Text.Length == 23);

            _txtUnlockCode.BackColor = _btnActivate.Enabled ? Color.White : Color.Salmon;
        }

        private void _lnkProblem_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            ShowUnlockCodeGroup();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout. The unlock box is limited to 23 characters and forced to upper case.
        /// The unlock-code group starts hidden. Activate is the AcceptButton, Cancel is the
        /// CancelButton, and the button handlers and TextChanged handler are wired here.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Registration));
            this.picLogo = new System.Windows.Forms.PictureBox();
            this._btnActivate = new Garvelin.Desktop.Controls.GarvelinButton();
            this.error = new System.Windows.Forms.ErrorProvider(this.components);
            this._btnCancel = new Garvelin.Desktop.Controls.GarvelinButton();
            this._btnGetCode = new Garvelin.Desktop.Controls.GarvelinButton();
            this._pnlLogo = new System.Windows.Forms.Panel();
            this._pnlMainHolder = new System.Windows.Forms.Panel();
            this._pnlButtons = new System.Windows.Forms.Panel();
            this._lblUnlockCode = new Garvelin.Desktop.Controls.GarvelinLabel();
            this._txtUnlockCode = new System.Windows.Forms.TextBox();
            this._lnkProblem = new System.Windows.Forms.LinkLabel();
            this._grpUnlockCode = new System.Windows.Forms.GroupBox();
            this._pnlRegCodeDetails = new System.Windows.Forms.Panel();
            this._lblRegCode = new Garvelin.Desktop.Controls.GarvelinLabel();
            this._txtRegCode = new System.Windows.Forms.TextBox();
            this._grpUserDetails = new System.Windows.Forms.GroupBox();
            this._txtRegInst1 = new System.Windows.Forms.TextBox();
            this._lblLastName = new Garvelin.Desktop.Controls.GarvelinLabel();
            this._lblTel = new Garvelin.Desktop.Controls.GarvelinLabel();
            this._lblEmail = new Garvelin.Desktop.Controls.GarvelinLabel();
            this._txtTelephone = new System.Windows.Forms.TextBox();
            this._txtEmail = new System.Windows.Forms.TextBox();
            this._txtLastName = new System.Windows.Forms.TextBox();
            this._txtFirstName = new System.Windows.Forms.TextBox();
            this._lblFirstName = new Garvelin.Desktop.Controls.GarvelinLabel();
            this._validationTooltip = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.picLogo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.error)).BeginInit();
            this._pnlLogo.SuspendLayout();
            this._pnlMainHolder.SuspendLayout();
            this._pnlButtons.SuspendLayout();
            this._grpUnlockCode.SuspendLayout();
            this._pnlRegCodeDetails.SuspendLayout();
            this._grpUserDetails.SuspendLayout();
            this.SuspendLayout();
            // 
            // picLogo
            // 
            this.picLogo.BackColor = System.Drawing.Color.White;
            this.picLogo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.picLogo.Image = global::Garvelin.Windows.UI.Properties.Resources.GarvelinLogoLargeBlue;
            this.picLogo.Location = new System.Drawing.Point(3, 3);
            this.picLogo.Name = "picLogo";
            this.picLogo.Size = new System.Drawing.Size(504, 96);
            this.picLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.picLogo.TabIndex = 1;
            this.picLogo.TabStop = false;
            // 
            // _btnActivate
            // 
            this._btnActivate.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._btnActivate.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(234)))), ((int)(((byte)(239)))));
            this._btnActivate.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this._btnActivate.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._btnActivate.ForeColor = System.Drawing.SystemColors.WindowText;
            this._btnActivate.Location = new System.Drawing.Point(363, 50);
            this._btnActivate.Name = "_btnActivate";
            this._btnActivate.Size = new System.Drawing.Size(137, 28);
            this._btnActivate.TabIndex = 9;
            this._btnActivate.Text = "Registration._btnActivate";
            this._btnActivate.UseVisualStyleBackColor = false;
            this._btnActivate.Click += new System.EventHandler(this.OnActivateClick);
            // 
            // error
            // 
            this.error.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
            this.error.ContainerControl = this;
            // 
            // _btnCancel
            // 
            this._btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._btnCancel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(234)))), ((int)(((byte)(239)))));
            this._btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this._btnCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._btnCancel.ForeColor = System.Drawing.SystemColors.WindowText;
            this._btnCancel.Location = new System.Drawing.Point(15, 50);
            this._btnCancel.Name = "_btnCancel";
            this._btnCancel.Size = new System.Drawing.Size(137, 28);
            this._btnCancel.TabIndex = 10;
            this._btnCancel.Text = "Registration._btnCancel";
            this._btnCancel.UseVisualStyleBackColor = false;
            this._btnCancel.Click += new System.EventHandler(this.OnCancelClick);
            // 
            // _btnGetCode
            // 
            this._btnGetCode.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._btnGetCode.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(234)))), ((int)(((byte)(239)))));
            this._btnGetCode.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this._btnGetCode.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._btnGetCode.ForeColor = System.Drawing.SystemColors.WindowText;
            this._btnGetCode.Location = new System.Drawing.Point(189, 50);
            this._btnGetCode.Name = "_btnGetCode";
            this._btnGetCode.Size = new System.Drawing.Size(137, 28);
            this._btnGetCode.TabIndex = 19;
            this._btnGetCode.Text = "Registration._btnGetCode";
            this._btnGetCode.UseVisualStyleBackColor = false;
            this._btnGetCode.Click += new System.EventHandler(this.OnGetCodeClick);
            // 
            // _pnlLogo
            // 
            this._pnlLogo.BackColor = System.Drawing.Color.White;
            this._pnlLogo.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this._pnlLogo.Controls.Add(this.picLogo);
            this._pnlLogo.Dock = System.Windows.Forms.DockStyle.Top;
            this._pnlLogo.Location = new System.Drawing.Point(0, 0);
            this._pnlLogo.Name = "_pnlLogo";
            this._pnlLogo.Padding = new System.Windows.Forms.Padding(3);
            this._pnlLogo.Size = new System.Drawing.Size(514, 106);
            this._pnlLogo.TabIndex = 20;
            // 
            // _pnlMainHolder
            // 
            this._pnlMainHolder.AutoSize = true;
            this._pnlMainHolder.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._pnlMainHolder.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this._pnlMainHolder.Controls.Add(this._pnlButtons);
            this._pnlMainHolder.Controls.Add(this._lnkProblem);
            this._pnlMainHolder.Controls.Add(this._grpUnlockCode);
            this._pnlMainHolder.Controls.Add(this._grpUserDetails);
            this._pnlMainHolder.Dock = System.Windows.Forms.DockStyle.Fill;
            this._pnlMainHolder.Location = new System.Drawing.Point(0, 106);
            this._pnlMainHolder.Name = "_pnlMainHolder";
            this._pnlMainHolder.Size = new System.Drawing.Size(514, 274);
            this._pnlMainHolder.TabIndex = 21;
            // 
            // _pnlButtons
            // 
            this._pnlButtons.Controls.Add(this._lblUnlockCode);
            this._pnlButtons.Controls.Add(this._btnCancel);
            this._pnlButtons.Controls.Add(this._btnGetCode);
            this._pnlButtons.Controls.Add(this._btnActivate);
            this._pnlButtons.Controls.Add(this._txtUnlockCode);
            this._pnlButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this._pnlButtons.Location = new System.Drawing.Point(0, 182);
            this._pnlButtons.Name = "_pnlButtons";
            this._pnlButtons.Size = new System.Drawing.Size(510, 88);
            this._pnlButtons.TabIndex = 25;
            // 
            // _lblUnlockCode
            // 
            this._lblUnlockCode.AutoSize = true;
            this._lblUnlockCode.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(234)))), ((int)(((byte)(239)))));
            this._lblUnlockCode.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._lblUnlockCode.ForeColor = System.Drawing.SystemColors.WindowText;
            this._lblUnlockCode.Location = new System.Drawing.Point(36, 4);
            this._lblUnlockCode.Name = "_lblUnlockCode";
            this._lblUnlockCode.Size = new System.Drawing.Size(141, 13);
            this._lblUnlockCode.TabIndex = 24;
            this._lblUnlockCode.Text = "Registration._lblUnlockCode";
            // 
            // _txtUnlockCode
            // 
            this._txtUnlockCode.BackColor = System.Drawing.Color.Salmon;
            this._txtUnlockCode.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this._txtUnlockCode.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._txtUnlockCode.Location = new System.Drawing.Point(39, 20);
            this._txtUnlockCode.MaxLength = 23;
            this._txtUnlockCode.Name = "_txtUnlockCode";
            this._txtUnlockCode.Size = new System.Drawing.Size(442, 22);
            this._txtUnlockCode.TabIndex = 22;
            this._txtUnlockCode.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this._txtUnlockCode.TextChanged += new System.EventHandler(this.OnUnlockCodeTextChanged);
            // 
            // _lnkProblem
            // 
            this._lnkProblem.AutoSize = true;
            this._lnkProblem.Location = new System.Drawing.Point(418, 168);
            this._lnkProblem.Name = "_lnkProblem";
            this._lnkProblem.Size = new System.Drawing.Size(56, 13);
            this._lnkProblem.TabIndex = 24;
            this._lnkProblem.TabStop = true;
            this._lnkProblem.Text = "Problems?";
            this._lnkProblem.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this._lnkProblem_LinkClicked);
            // 
            // _grpUnlockCode
            // 
            this._grpUnlockCode.Controls.Add(this._pnlRegCodeDetails);
            this._grpUnlockCode.Location = new System.Drawing.Point(15, 193);
            this._grpUnlockCode.Name = "_grpUnlockCode";
            this._grpUnlockCode.Size = new System.Drawing.Size(485, 115);
            this._grpUnlockCode.TabIndex = 21;
            this._grpUnlockCode.TabStop = false;
            this._grpUnlockCode.Text = " Activation/Unlock Code";
            this._grpUnlockCode.Visible = false;
            // 
            // _pnlRegCodeDetails
            // 
            this._pnlRegCodeDetails.Controls.Add(this._lblRegCode);
            this._pnlRegCodeDetails.Controls.Add(this._txtRegCode);
            this._pnlRegCodeDetails.Location = new System.Drawing.Point(18, 20);
            this._pnlRegCodeDetails.Name = "_pnlRegCodeDetails";
            this._pnlRegCodeDetails.Size = new System.Drawing.Size(456, 71);
            this._pnlRegCodeDetails.TabIndex = 20;
            // 
            // _lblRegCode
            // 
            this._lblRegCode.AutoSize = true;
            this._lblRegCode.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(234)))), ((int)(((byte)(239)))));
            this._lblRegCode.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._lblRegCode.ForeColor = System.Drawing.SystemColors.WindowText;
            this._lblRegCode.Location = new System.Drawing.Point(3, 1);
            this._lblRegCode.Name = "_lblRegCode";
            this._lblRegCode.Size = new System.Drawing.Size(127, 13);
            this._lblRegCode.TabIndex = 19;
            this._lblRegCode.Text = "Registration._lblRegCode";
            // 
            // _txtRegCode
            // 
            this._txtRegCode.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(234)))), ((int)(((byte)(239)))));
            this._txtRegCode.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this._txtRegCode.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this._txtRegCode.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._txtRegCode.ForeColor = System.Drawing.Color.Black;
            this._txtRegCode.Location = new System.Drawing.Point(6, 45);
            this._txtRegCode.Name = "_txtRegCode";
            this._txtRegCode.ReadOnly = true;
            this._txtRegCode.Size = new System.Drawing.Size(442, 15);
            this._txtRegCode.TabIndex = 18;
            this._txtRegCode.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // _grpUserDetails
            // 
            this._grpUserDetails.Controls.Add(this._txtRegInst1);
            this._grpUserDetails.Controls.Add(this._lblLastName);
            this._grpUserDetails.Controls.Add(this._lblTel);
            this._grpUserDetails.Controls.Add(this._lblEmail);
            this._grpUserDetails.Controls.Add(this._txtTelephone);
            this._grpUserDetails.Controls.Add(this._txtEmail);
            this._grpUserDetails.Controls.Add(this._txtLastName);
            this._grpUserDetails.Controls.Add(this._txtFirstName);
            this._grpUserDetails.Controls.Add(this._lblFirstName);
            this._grpUserDetails.Location = new System.Drawing.Point(15, 12);
            this._grpUserDetails.Name = "_grpUserDetails";
            this._grpUserDetails.Size = new System.Drawing.Size(485, 155);
            this._grpUserDetails.TabIndex = 20;
            this._grpUserDetails.TabStop = false;
            this._grpUserDetails.Text = " Instructions ";
            // 
            // _txtRegInst1
            // 
            this._txtRegInst1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(234)))), ((int)(((byte)(239)))));
            this._txtRegInst1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this._txtRegInst1.ForeColor = System.Drawing.Color.Black;
            this._txtRegInst1.Location = new System.Drawing.Point(16, 19);
            this._txtRegInst1.Multiline = true;
            this._txtRegInst1.Name = "_txtRegInst1";
            this._txtRegInst1.ReadOnly = true;
            this._txtRegInst1.Size = new System.Drawing.Size(442, 43);
            this._txtRegInst1.TabIndex = 18;
            this._txtRegInst1.Text = "Fast Plan needs to be unlocked before use.  In order to do this we require some i" +
    "nformation from you to register you via our Activation Server...";
            // 
            // _lblLastName
            // 
            this._lblLastName.AutoSize = true;
            this._lblLastName.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(234)))), ((int)(((byte)(239)))));
            this._lblLastName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._lblLastName.ForeColor = System.Drawing.SystemColors.WindowText;
            this._lblLastName.Location = new System.Drawing.Point(260, 67);
            this._lblLastName.Name = "_lblLastName";
            this._lblLastName.Size = new System.Drawing.Size(130, 13);
            this._lblLastName.TabIndex = 7;
            this._lblLastName.Text = "Registration._lblLastName";
            // 
            // _lblTel
            // 
            this._lblTel.AutoSize = true;
            this._lblTel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(234)))), ((int)(((byte)(239)))));
            this._lblTel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._lblTel.ForeColor = System.Drawing.SystemColors.WindowText;
            this._lblTel.Location = new System.Drawing.Point(260, 109);
            this._lblTel.Name = "_lblTel";
            this._lblTel.Size = new System.Drawing.Size(97, 13);
            this._lblTel.TabIndex = 6;
            this._lblTel.Text = "Registration._lblTel";
            // 
            // _lblEmail
            // 
            this._lblEmail.AutoSize = true;
            this._lblEmail.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(234)))), ((int)(((byte)(239)))));
            this._lblEmail.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._lblEmail.ForeColor = System.Drawing.SystemColors.WindowText;
            this._lblEmail.Location = new System.Drawing.Point(13, 109);
            this._lblEmail.Name = "_lblEmail";
            this._lblEmail.Size = new System.Drawing.Size(107, 13);
            this._lblEmail.TabIndex = 5;
            this._lblEmail.Text = "Registration._lblEmail";
            // 
            // _txtTelephone
            // 
            this._txtTelephone.Location = new System.Drawing.Point(263, 125);
            this._txtTelephone.MaxLength = 20;
            this._txtTelephone.Name = "_txtTelephone";
            this._txtTelephone.Size = new System.Drawing.Size(195, 20);
            this._txtTelephone.TabIndex = 4;
            // 
            // _txtEmail
            // 
            this._txtEmail.Location = new System.Drawing.Point(16, 125);
            this._txtEmail.MaxLength = 100;
            this._txtEmail.Name = "_txtEmail";
            this._txtEmail.Size = new System.Drawing.Size(195, 20);
            this._txtEmail.TabIndex = 3;
            // 
            // _txtLastName
            // 
            this._txtLastName.Location = new System.Drawing.Point(263, 83);
            this._txtLastName.MaxLength = 100;
            this._txtLastName.Name = "_txtLastName";
            this._txtLastName.Size = new System.Drawing.Size(195, 20);
            this._txtLastName.TabIndex = 2;
            // 
            // _txtFirstName
            // 
            this._txtFirstName.Location = new System.Drawing.Point(16, 83);
            this._txtFirstName.MaxLength = 100;
            this._txtFirstName.Name = "_txtFirstName";
            this._txtFirstName.Size = new System.Drawing.Size(195, 20);
            this._txtFirstName.TabIndex = 1;
            // 
            // _lblFirstName
            // 
            this._lblFirstName.AutoSize = true;
            this._lblFirstName.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(234)))), ((int)(((byte)(239)))));
            this._lblFirstName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._lblFirstName.ForeColor = System.Drawing.SystemColors.WindowText;
            this._lblFirstName.Location = new System.Drawing.Point(13, 67);
            this._lblFirstName.Name = "_lblFirstName";
            this._lblFirstName.Size = new System.Drawing.Size(129, 13);
            this._lblFirstName.TabIndex = 3;
            this._lblFirstName.Text = "Registration._lblFirstName";
            // 
            // _validationTooltip
            // 
            this._validationTooltip.BackColor = System.Drawing.Color.Red;
            this._validationTooltip.ForeColor = System.Drawing.Color.White;
            this._validationTooltip.ToolTipIcon = System.Windows.Forms.ToolTipIcon.Error;
            this._validationTooltip.ToolTipTitle = "Input Error";
            // 
            // Registration
            // 
            this.AcceptButton = this._btnActivate;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._btnCancel;
            this.ClientSize = new System.Drawing.Size(514, 380);
            this.Controls.Add(this._pnlMainHolder);
            this.Controls.Add(this._pnlLogo);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ForeColor = System.Drawing.SystemColors.WindowText;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Registration";
            this.Text = "Garvelin User Registration";
            this.Load += new System.EventHandler(this.OnRegistrationLoad);
            ((System.ComponentModel.ISupportInitialize)(this.picLogo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.error)).EndInit();
            this._pnlLogo.ResumeLayout(false);
            this._pnlMainHolder.ResumeLayout(false);
            this._pnlMainHolder.PerformLayout();
            this._pnlButtons.ResumeLayout(false);
            this._pnlButtons.PerformLayout();
            this._grpUnlockCode.ResumeLayout(false);
            this._pnlRegCodeDetails.ResumeLayout(false);
            this._pnlRegCodeDetails.PerformLayout();
            this._grpUserDetails.ResumeLayout(false);
            this._grpUserDetails.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
