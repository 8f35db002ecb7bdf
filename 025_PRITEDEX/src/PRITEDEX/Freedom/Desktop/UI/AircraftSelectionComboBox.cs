using System;
using System.Windows.Forms;
using Garvelin.Desktop.Controls;
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Service;

namespace PRITEDEX.Freedom.Desktop.UI
{
    /// <summary>
    /// A drop-down of the saved aircraft by registration, ending with an entry that opens the
    /// aircraft editor on the aircraft shown.
    /// </summary>
    public class AircraftSelectionComboBox : ComboBox
    {
        private readonly string _editAircraftItem = VocabularyService.Instance.GetText("AircraftSelectionComboBox.EditAircraft");
        private Aircraft _selectedAircraft;

        public AircraftSelectionComboBox()
        {
            DropDownStyle = ComboBoxStyle.DropDownList;
            FormattingEnabled = true;
            Format += (sender, e) =>
            {
                Aircraft aircraft = e.ListItem as Aircraft;
                if (aircraft != null)
                {
                    e.Value = aircraft.Registration;
                }
            };
            AircraftManager.ActiveAircraftChanged += AircraftManager_ActiveAircraftChanged;
            PopulateAircraft();
        }

        /// <summary>
        /// Raised when the user picks another aircraft.
        /// </summary>
        public event EventHandler<AircraftEventArgs> SelectedAircraftChanged;

        /// <summary>
        /// Raised when the aircraft editor opened from the list is closed.
        /// </summary>
        public event EventHandler AircraftEditorClosed;

        /// <summary>
        /// The aircraft shown. Setting an aircraft that is not saved adds it to the list.
        /// </summary>
        public Aircraft SelectedAircraft
        {
            get { return _selectedAircraft; }
            set
            {
                _selectedAircraft = value;
                ShowSelectedAircraft();
            }
        }

        /// <summary>
        /// The aircraft selected elsewhere (a route plan opened with its own) is the one shown.
        /// </summary>
        private void AircraftManager_ActiveAircraftChanged(object sender, ActiveAircraftChangedEventArgs e)
        {
            SelectedAircraft = e.To;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                AircraftManager.ActiveAircraftChanged -= AircraftManager_ActiveAircraftChanged;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The route planner's designer makes the list owner-drawn: each entry is drawn as its
        /// formatted text.
        /// </summary>
        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            base.OnDrawItem(e);
            e.DrawBackground();
            if (e.Index >= 0)
            {
                TextRenderer.DrawText(e.Graphics, GetItemText(Items[e.Index]), e.Font, e.Bounds, e.ForeColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
            }
            e.DrawFocusRectangle();
        }

        private void PopulateAircraft()
        {
            Items.Clear();
            foreach (Aircraft aircraft in AircraftManager.GetAllManagedAircraft().Values)
            {
                Items.Add(aircraft);
            }
            Items.Add(_editAircraftItem);
            ShowSelectedAircraft();
        }

        private void ShowSelectedAircraft()
        {
            if (_selectedAircraft == null)
            {
                SelectedIndex = -1;
                return;
            }

            for (int i = 0; i < Items.Count; i++)
            {
                Aircraft aircraft = Items[i] as Aircraft;
                if (aircraft != null && aircraft.Registration == _selectedAircraft.Registration)
                {
                    Items[i] = _selectedAircraft;
                    SelectedIndex = i;
                    return;
                }
            }

            Items.Insert(Items.Count - 1, _selectedAircraft);
            SelectedIndex = Items.Count - 2;
        }

        protected override void OnSelectionChangeCommitted(EventArgs e)
        {
            base.OnSelectionChangeCommitted(e);

            if (SelectedItem == _editAircraftItem)
            {
                EditSelectedAircraft();
                return;
            }

            _selectedAircraft = SelectedItem as Aircraft;
            if (SelectedAircraftChanged != null)
            {
                SelectedAircraftChanged(this, new AircraftEventArgs(_selectedAircraft));
            }
        }

        private void EditSelectedAircraft()
        {
            Aircraft aircraft = _selectedAircraft ?? AircraftManager.CreateDefaultAircraft();
            using (var form = new GarvelinTitledForm { Text = "AircraftSelectionComboBox.AircraftEditorTitle", StartPosition = FormStartPosition.CenterParent })
            {
                var editor = new AircraftEditorControl { Dock = DockStyle.Fill };
                form.ClientSize = editor.Size;
                form.Controls.Add(editor);
                editor.Aircraft = aircraft;
                form.ShowDialog(FindForm());
            }

            PopulateAircraft();
            if (AircraftEditorClosed != null)
            {
                AircraftEditorClosed(this, EventArgs.Empty);
            }
        }
    }
}
