/*
 * A WinForms sidebar panel for viewing and editing NOTAM display filters and related settings.
 * SetNotamFilters loads a NotamFilters object into the checkbox dropdowns, the radius spinner, the
 * shaped checkbox and the VFR/All radio buttons. GetNotamFilters reads them back, rebuilding each
 * flags enum by summing the checked values. Most filter controls call ApplyFilters, which only
 * raises SettingsChanged, so the subscriber must pull the current values itself. The radio
 * buttons, the hidden-NOTAM checkbox, the zoom spinners and the URL box write straight to shared
 * filters or settings, and several of them redraw the map.
 */
using PRITEDEX.Freedom.DataAccess.Notams;
using PRITEDEX.Freedom.Desktop.UI.UserControls;
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Service;
using Garvelin.Vector;
using Garvelin.Vector.Internal;
using System;
using System.Linq;
using System.Windows.Forms;

namespace PRITEDEX.Freedom.Desktop.UI
{
    public partial class NotamsSidebarPanel : UserControl
    {
        /// <summary>
        /// Vocabulary singleton that supplies the localized label text and dropdown item text.
        /// </summary>
        private VocabularyService _vocab;

        public PRITEDEX.Freedom.Desktop.UI.UserControls.OutlookPanel OutlookPanel { get; set; }
        /// <summary>
        /// Exposed so callers can read or set it; SetNotamFilters and GetNotamFilters also go
        /// through this property.
        /// </summary>
        public CheckBox ShowShapedCheckBox { get { return _showShapedCheckBox; } }
        /// <summary>
        /// Callback run after a radio button changes the Q-code set. SetNotamFilters replaces it on
        /// every call with a closure that reloads the Q-code dropdown and raises SettingsChanged.
        /// </summary>
        public Action SetAllOrVfrFilter { get; set; }
        /// <summary>
        /// Inverse of the update button's Enabled state: setting true disables the button, and
        /// reading returns true while it is disabled.
        /// </summary>
        public bool NotamDowloaderActive { get { return !btnUpdateNotams.Enabled; } set { btnUpdateNotams.Enabled = !value; } }

        /// <summary>
        /// Carries no data; handlers must read the current values, for example through
        /// GetNotamFilters.
        /// </summary>
        public event EventHandler SettingsChanged;
        /// <summary>
        /// Raised by the Update Notams button; the panel does not download anything itself.
        /// </summary>
        public event EventHandler TriggerNotamUpdate;


        /// <summary>
        /// Map whose engine is asked to redraw after display settings change.
        /// </summary>
        UserControls.Map _map;
        public NotamsSidebarPanel(PRITEDEX.Freedom.Desktop.UI.UserControls.Map map)
        {
            _map = map;

            // Must run first, because it creates every control that the lines below touch.
            InitializeComponent();
            _vocab = VocabularyService.Instance;

            // The designer gives these labels their field names as text, so the vocabulary text
            // replaces it here.
            _lblNotamFilterFIR.Text = _vocab.GetText("SideBar._lblNotamFilterFIR");
            _lblNotamFilterMaxRadius.Text = _vocab.GetText("SideBar._lblNotamFilterMaxRadius");
            _lblNotamFilterPurpose.Text = _vocab.GetText("SideBar._lblNotamFilterPurpose");
            _lblNotamFilterQCode.Text = _vocab.GetText("SideBar._lblNotamFilterQCode");
            _lblNotamFilterScope.Text = _vocab.GetText("SideBar._lblNotamFilterScope");
            _lblNotamFilterTraffic.Text = _vocab.GetText("SideBar._lblNotamFilterTraffic");
            _lblNotamFilterType.Text = _vocab.GetText("SideBar._lblNotamFilterType");

            _lblNotamUrl.Text = _vocab.GetText("SideBar._lblNotamFilterType");

            // Formatting lets each dropdown's FormatCheckBoxes handler turn enum values into
            // display text; ComboClosed applies the filters when the list closes.
            ddNotamPurpose.FormattingEnabled = true;
            ddNotamPurpose.FormatCheckBoxes += ddNotamPurpose_Format;
            ddNotamPurpose.ComboClosed += dd_ComboClosed;

            ddNotamScope.FormattingEnabled = true;
            ddNotamScope.FormatCheckBoxes += ddNotamScope_Format;
            ddNotamScope.ComboClosed += dd_ComboClosed;

            ddNotamTraffic.FormattingEnabled = true;
            ddNotamTraffic.FormatCheckBoxes += ddNotamTraffic_Format;
            ddNotamTraffic.ComboClosed += dd_ComboClosed;

            ddNotamQCode.FormattingEnabled = true;
            ddNotamQCode.FormatCheckBoxes += ddNotamQCode_Format;
            ddNotamQCode.ComboClosed += dd_ComboClosed;

            ddNotamType.FormattingEnabled = true;
            ddNotamType.FormatCheckBoxes += ddNotamType_FormatCheckBoxes;
            ddNotamType.ComboClosed += dd_ComboClosed;

            // Setting Checked raises chkShowHidden_CheckedChanged only when the value changes;
            // that handler writes the same value back, saves and redraws.
            chkShowHidden.Checked = NotamHolder.Default.Filters.ShowDisabledNotams;
            // Lets the panel refresh its time labels after each completed update.
            NotamUpdater.UpdateCompleted += NotamUpdater_UpdateCompleted;
        }

        /// <summary>
        /// Assigning these values raises the controls' change handlers, which write the same values
        /// back. A stored zoom level outside 3–8 (show) or 10–16 (hide) makes the NumericUpDown
        /// assignment throw.
        /// </summary>
        private void NotamsSidebarPanel_Load(object sender, EventArgs e)
        {
            lblLastUpdate.Text = Settings.NotamSettings.Current.LastUpdate.ToString();
            lblLastCheckedTime.Text = Settings.NotamSettings.Current.LastChecked.ToString();

            _txtNotamUrl.Text = Garvelin.Core.SettingsManager.NotamUpdaterUrl;

            _udShowAtZoomLevel.Value = Garvelin.Core.SettingsManager.NotamsShowAtZoomLevel;
            _udHideAtZoomLevel.Value = Garvelin.Core.SettingsManager.NotamsHideAtZoomLevel;
        }

        // Set the filter DropDowns from the filter values.
        public void SetNotamFilters(NotamFilters notamFilters)
        {
            //Set Notam Purpose
            SetFilterEnum<NOTAMPurpose>(ddNotamPurpose, notamFilters.Purpose);

            //Set Notam Scope
            SetFilterEnum<NOTAMScope>(ddNotamScope, notamFilters.Scope);

            //Set Notam Traffic
            SetFilterEnum<NOTAMTraffic>(ddNotamTraffic, notamFilters.Traffic);

            //Set Notam Q Codes
            SetFilterEnum<NOTAMQCode>(ddNotamQCode, notamFilters.Code);

            //Set Notam Type
            SetFilterEnum<NOTAMType>(ddNotamType, notamFilters.Type);

            // set max radius
            spinNotamMaxRadius.Value = notamFilters.Radius;
            ShowShapedCheckBox.Checked = notamFilters.ShapedNotams;

            //Set Show VFR Only or All
            if (notamFilters.Code == NotamFilters.StandardVfrQCodes)
            {
                // The radio's CheckedChanged handler runs only when Checked changes; it rewrites
                // Filters.Code and saves it.
                _vfrOnlyRadioButton.Checked = true;
            }
            else
            {
                _allRadioButton.Checked = true;
            }
            
            // Assigned after the radios are set, so on the first call their handlers find it null
            // and skip the reload. Later radio clicks reload the Q-code list from the shared
            // filters and apply it.
            SetAllOrVfrFilter = () =>
            {
                SetFilterEnum<NOTAMQCode>(this.ddNotamQCode, NotamHolder.Default.Filters.Code);
                ApplyFilters();
            };
        }

        // Get the  filter values from the filter DropDowns.
        public void GetNotamFilters(NotamFilters filters)
        {
            // Each enum is rebuilt from the sum of the values checked in its dropdown.
            filters.Purpose = (NOTAMPurpose)(GetFilterEnum<NOTAMPurpose>(ddNotamPurpose));
            filters.Code = (NOTAMQCode)(GetFilterEnum<NOTAMQCode>(ddNotamQCode));
            filters.Scope = (NOTAMScope)(GetFilterEnum<NOTAMScope>(ddNotamScope));
            filters.Traffic = (NOTAMTraffic)(GetFilterEnum<NOTAMTraffic>(ddNotamTraffic));
            filters.Type = (NOTAMType)(GetFilterEnum<NOTAMType>(ddNotamType));
            // The spinner limits this to 0–999, in steps of 20.
            filters.Radius = (int)spinNotamMaxRadius.Value;
            // Only an entry of exactly four characters filters by location; "EGT" gives an empty
            // location.
            filters.Location = _txtFIR.Text.Length == 4 ? _txtFIR.Text : string.Empty;
            filters.ShapedNotams = ShowShapedCheckBox.Checked;
        }

        /// <summary>
        /// Rebuilds the list with every value of T, checking a value when the source's text
        /// contains its name followed by a comma. For example, flags text "A, B" becomes "A, B,",
        /// which matches both "A," and "B,".
        /// </summary>
        private static void SetFilterEnum<T>(GarvelinCheckboxDropDown control, Enum source)
        {
            // Clearing first keeps repeated calls from duplicating items.
            control.Items.Clear();

            //Ex.. "p,c,o"
            var alltypes = source + ",";

            foreach (var value in Enum.GetValues(typeof(T)))
            {
                control.Items.Add(value, alltypes.Contains(value + ","));
            }
            control.RefreshText();
        }

        /// <summary>
        /// Adds up the values of the checked items; for instance, checked items 1 and 4 give 5. The
        /// sum matches a flags OR only when each value is a distinct single bit, and a zero-valued
        /// member adds nothing.
        /// </summary>
        private static int GetFilterEnum<T> (GarvelinCheckboxDropDown control)
        {
            int notamFilterCount = 0;
            foreach (var value in Enum.GetValues(typeof(T)))
            {
                notamFilterCount += control.CheckedItems.Contains(value) ? (int)value : 0;
            }

            return notamFilterCount;
        }
            

        /// <summary>
        /// Only raises SettingsChanged; it reads no settings itself.
        /// </summary>
        public void UpdateFromSettings()
        {
            ApplyFilters();

        }

        /// <summary>
        /// The checked time is updated after every update, while the update time changes only on
        /// success; both use the local clock, not the event arguments.
        /// </summary>
        private void NotamUpdater_UpdateCompleted(object sender, NotamUpdateCompletedEventArgs e)
        {
            if (e.Success)
            {
                lblLastUpdate.Text = DateTime.Now.ToString();
            }

            this.lblLastCheckedTime.Text = DateTime.Now.ToString();
        }

        /// <summary>
        /// Type items use GetEnumText, while the other dropdowns build "EnumName.Value" keys for
        /// GetText.
        /// </summary>
        private void ddNotamType_FormatCheckBoxes(object sender, ListControlConvertEventArgs e)
        {
            e.Value = _vocab.GetEnumText(e.Value, false);
        }

        // Cue the filter updating process
        private void dd_ComboClosed(object sender, EventArgs e)
        {
            ApplyFilters();
        }
        
        /// <summary>
        /// For example, a value "X" looks up the key "NOTAMPurpose.X".
        /// </summary>
        private void ddNotamPurpose_Format(object sender, ListControlConvertEventArgs e)
        {
            e.Value = _vocab.GetText("NOTAMPurpose." + e.Value);
        }

        private void ddNotamTraffic_Format(object sender, ListControlConvertEventArgs e)
        {
            e.Value = _vocab.GetText("NOTAMTraffic." + e.Value);
        }

       

        private void ddNotamScope_Format(object sender, ListControlConvertEventArgs e)
        {
            e.Value = _vocab.GetText("NOTAMScope." + e.Value);
        }

        

        private void ddNotamQCode_Format(object sender, ListControlConvertEventArgs e)
        {
            e.Value = _vocab.GetText("NOTAMQCode." + e.Value);
        }

        

        /// <summary>
        /// Each spinner step raises SettingsChanged.
        /// </summary>
        private void spinNotamMaxRadius_ValueChanged(object sender, EventArgs e)
        {
            ApplyFilters();
        }

        /// <summary>
        /// Earlier FIR text, kept so that leaving a four-character entry still reapplies the
        /// filters.
        /// </summary>
        private string _previous = "";
        private void _txtFIR_TextChanged(object sender, EventArgs e)
        {
            // only apply when a 4-letter FIR is set or was set before
            if (_previous.Length == 4 || _txtFIR.Text.Length == 4)
            {
                ApplyFilters();
            }
            _previous = _txtFIR.Text;
        }

        private void ApplyFilters()
        {
            if (SettingsChanged != null)
                SettingsChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Only the radio that becomes checked acts; the test skips the unchecking event. It saves
        /// the shared Code before the callback, so the closure reads the new value.
        /// </summary>
        private void _vfrOnlyRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            if (_vfrOnlyRadioButton.Checked)
            {
                NotamHolder.Default.Filters.Code = NotamFilters.StandardVfrQCodes;
                NotamHolder.Default.Filters.Save();
                if (SetAllOrVfrFilter != null)
                {
                    SetAllOrVfrFilter();
                }
            }
        }

        private void _allRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            if (_allRadioButton.Checked)
            {
                NotamHolder.Default.Filters.Code = NotamFilters.AllQCodes;
                NotamHolder.Default.Filters.Save();
                if (SetAllOrVfrFilter != null)
                {
                    SetAllOrVfrFilter();
                }
            }
        }
        
        private void _decodeCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            ApplyFilters();
            _map.MapEngine.RedrawVectorImage();
        }

        /// <summary>
        /// Raises SettingsChanged and also redraws the map directly.
        /// </summary>
        private void _showShapedCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            ApplyFilters();
            _map.MapEngine.RedrawVectorImage();
        }

        /// <summary>
        /// If no NOTAM renderer is registered, nothing happens. Otherwise the renderer's Filter is
        /// cast to NotamFilters, the disabled list and then the render cache are cleared, and the
        /// map is redrawn.
        /// </summary>
        private void btnClearHidden_Click(object sender, EventArgs e)
        {
            VectorRenderer<NotamDefinition> renderer = VectorManager.Instance.GetRenderer<NotamDefinition>();
            if (renderer != null)
            {
                ((NotamFilters)(renderer.Filter)).DisabledNotamManager.ClearDisabledNotams();
                renderer.ClearCache();
                _map.MapEngine.RedrawVectorImage();
            }
        }

        /// <summary>
        /// Saves to the shared filters and redraws, without raising SettingsChanged.
        /// </summary>
        private void chkShowHidden_CheckedChanged(object sender, EventArgs e)
        {
            NotamHolder.Default.Filters.ShowDisabledNotams = chkShowHidden.Checked;
            NotamHolder.Default.Filters.Save();
            _map.MapEngine.RedrawVectorImage();
        }

        private void btnUpdateNotams_Click(object sender, EventArgs e)
        {
            TriggerNotamUpdate?.Invoke(sender, e);
        }

        /// <summary>
        /// Every text change is written straight to the setting, with no validation.
        /// </summary>
        private void _txtNotamUrl_TextChanged(object sender, EventArgs e)
        {
            Garvelin.Core.SettingsManager.NotamUpdaterUrl = _txtNotamUrl.Text;
        }

        /// <summary>
        /// The show range (3–8) and hide range (10–16) cannot overlap, so the show level always
        /// stays below the hide level.
        /// </summary>
        private void _udShowAtZoomLevel_ValueChanged(object sender, EventArgs e)
        {
            Garvelin.Core.SettingsManager.NotamsShowAtZoomLevel = (int)_udShowAtZoomLevel.Value;
            _map.MapEngine.RedrawVectorImage();
        }

        private void _udHideAtZoomLevel_ValueChanged(object sender, EventArgs e)
        {
            Garvelin.Core.SettingsManager.NotamsHideAtZoomLevel = (int)_udHideAtZoomLevel.Value;
            _map.MapEngine.RedrawVectorImage();
        }
    }
}
