/*
 * Lists every installed approach plate of the given airfields in a checked list, ticking those
 * already among the current plates. OK copies the ticked plates into ApproachPlateTileIds and
 * closes with DialogResult.OK. Cancel closes through the cancel button's DialogResult, which
 * leaves ApproachPlateTileIds null, so callers read it only after an OK result.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Garvelin.Components.Common;
using Garvelin.Desktop.Controls;
using PRITEDEX.Freedom.Service;

namespace PRITEDEX.Freedom.Desktop.UI
{
    /// <summary>
    /// Chooses the approach plates of the route plan's airfields to print with it.
    /// </summary>
    public class ApproachPlatePicker : GarvelinTitledForm
    {
        public ApproachPlatePicker(IList<string> icaoCodes, IList<ApproachPlateInfoToFile> currentApproachPlates)
        {
            InitializeComponent();

            // Plates appear grouped by airfield in the order of icaoCodes, and within each
            // airfield in the order the service returns them.
            foreach (ApproachPlateInfoToFile approachPlate in GetAllApproachPlatesForAirfieldCodes(icaoCodes))
            {
                bool chosen = false;
                foreach (ApproachPlateInfoToFile current in currentApproachPlates)
                {
                    // A plate is ticked when any current plate has both the same file path and the
                    // same plate info Id; the |= keeps the tick once one match is found.
                    chosen |= current.ApproachPlateFilePath == approachPlate.ApproachPlateFilePath && current.ApproachPlateInfo.Id == approachPlate.ApproachPlateInfo.Id;
                }
                _approachPlatesListBox.Items.Add(new ApproachPlateItem(approachPlate), chosen);
            }
        }

        /// <summary>
        /// The plates ticked when the dialog closed with OK.
        /// </summary>
        public IList<ApproachPlateInfoToFile> ApproachPlateTileIds { get; private set; }

        /// <summary>
        /// The installed approach plates of each airfield.
        /// </summary>
        public static IList<ApproachPlateInfoToFile> GetAllApproachPlatesForAirfieldCodes(IList<string> icaoCodes)
        {
            // An empty code list gives an empty list, and a code given twice adds its plates
            // twice.
            var approachPlates = new List<ApproachPlateInfoToFile>();
            foreach (string icaoCode in icaoCodes)
            {
                approachPlates.AddRange(ApproachPlateService.GetApproachPlatesForIcaoCode(icaoCode));
            }
            return approachPlates;
        }

        private void _btnOk_Click(object sender, EventArgs e)
        {
            ApproachPlateTileIds = new List<ApproachPlateInfoToFile>();
            // CheckedItems holds the ApproachPlateItem wrappers added in the constructor, so each
            // cast gets back the plate it wraps.
            foreach (ApproachPlateItem item in _approachPlatesListBox.CheckedItems)
            {
                ApproachPlateTileIds.Add(item.ApproachPlate);
            }
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// A plate in the list, shown by its airfield and title.
        /// </summary>
        private class ApproachPlateItem
        {
            public ApproachPlateItem(ApproachPlateInfoToFile approachPlate)
            {
                ApproachPlate = approachPlate;
            }

            public ApproachPlateInfoToFile ApproachPlate { get; private set; }

            /// <summary>
            /// The list box shows this text: the airfield's ICAO code, a space, then the title the
            /// service takes from the plate's file path.
            /// </summary>
            public override string ToString()
            {
                return ApproachPlate.ApproachPlateInfo.IcaoCode + " " + ApproachPlateService.GetApproachPlatesTitleFromPath(ApproachPlate.ApproachPlateFilePath);
            }
        }

        #region FormerDesignerCode

        private CheckedListBox _approachPlatesListBox;
        private Panel _buttonsPanel;
        private GarvelinButton _btnOk;
        private GarvelinButton _btnCancel;

        private void InitializeComponent()
        {
            _approachPlatesListBox = new CheckedListBox();
            _buttonsPanel = new Panel();
            _btnOk = new GarvelinButton();
            _btnCancel = new GarvelinButton();
            _buttonsPanel.SuspendLayout();
            SuspendLayout();
            //
            // _approachPlatesListBox
            //
            _approachPlatesListBox.CheckOnClick = true;
            _approachPlatesListBox.Dock = DockStyle.Fill;
            _approachPlatesListBox.Name = "_approachPlatesListBox";
            //
            // _buttonsPanel
            //
            _buttonsPanel.Controls.Add(_btnOk);
            _buttonsPanel.Controls.Add(_btnCancel);
            _buttonsPanel.Dock = DockStyle.Bottom;
            _buttonsPanel.Name = "_buttonsPanel";
            _buttonsPanel.Size = new Size(334, 35);
            //
            // _btnOk
            //
            _btnOk.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            _btnOk.Location = new Point(166, 6);
            _btnOk.Name = "_btnOk";
            _btnOk.Size = new Size(75, 23);
            _btnOk.Text = "OK";
            _btnOk.Click += _btnOk_Click;
            //
            // _btnCancel
            //
            _btnCancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            _btnCancel.DialogResult = DialogResult.Cancel;
            _btnCancel.Location = new Point(250, 6);
            _btnCancel.Name = "_btnCancel";
            _btnCancel.Size = new Size(75, 23);
            _btnCancel.Text = "Cancel";
            //
            // ApproachPlatePicker
            //
            AcceptButton = _btnOk;
            CancelButton = _btnCancel;
            ClientSize = new Size(334, 300);
            Controls.Add(_approachPlatesListBox);
            Controls.Add(_buttonsPanel);
            Name = "ApproachPlatePicker";
            Text = "ApproachPlatePicker.Title";
            _buttonsPanel.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion
    }
}
