/*
 * Hosts a tree of map overlays that fills this user control, and keeps an attached outlook panel
 * sized and shown to match it. Height changes reported by the tree resize the panel, and the
 * panel's Expanded events show or hide the tree. OutlookPanel must be assigned before load or any
 * height change, because resizing reads it without a null check.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PRITEDEX.Freedom.Desktop.UI.Overlays;
using PRITEDEX.Freedom.Desktop.UI.UserControls;
using Garvelin.Common;
using Garvelin.Desktop.MapEngine;
using Garvelin.Desktop.MapEngine.NewEngine;
using Garvelin.Windows.UI;
using EventArgs = System.EventArgs;

namespace PRITEDEX.Freedom.Desktop.UI
{
    public partial class OverlaysSidebarPanel2 : UserControl
    {
        private readonly MapEngine _mapEngine;
        private readonly OverlaysTreeControl _overlaysTreeControl;
        private OutlookPanel _outlookPanel;

        public OutlookPanel OutlookPanel
        {
            get => _outlookPanel;
            set => SetOutlookPanel(value);
        }
        public OverlaysSidebarPanel2(MapEngine mapEngine)
        {
            _mapEngine = mapEngine;
            _overlaysTreeControl = new OverlaysTreeControl(mapEngine);
            _overlaysTreeControl.HeightChanged += HeightChanged;
            InitializeComponent();
            Controls.Add(_overlaysTreeControl);
            _overlaysTreeControl.Dock = DockStyle.Fill;
        }

        /// <summary>
        /// Clamps the reported height to at least 40, so a reported 12 sizes the panel for 40 plus
        /// its header.
        /// </summary>
        private void HeightChanged(object sender, EventArgs<int> e)
        {
            RecalcuateOutlookPanelHeight(Math.Max(e.Value, 40));
        }

        /// <summary>
        /// Visibility is seeded from the panel's current collapsed state, and later Expanded events
        /// keep it in step.
        /// </summary>
        private void SetOutlookPanel(OutlookPanel outlookPanel)
        {
            _outlookPanel = outlookPanel;
            if (_outlookPanel != null)
            {
                _overlaysTreeControl.Visible = !outlookPanel.IsCollapsed;
                _outlookPanel.Expanded += _outlookPanel_Expanded;
            }
        }

        private void _outlookPanel_Expanded(object sender, EventArgs<bool> e)
        {
            _overlaysTreeControl.Visible = e.Value;
        }

        /// <summary>
        /// Enables grow-and-shrink autosizing, then sizes the panel from the tree's current height
        /// without the 40 minimum.
        /// </summary>
        private void OverlaysSidebarPanel2_Load(object sender, System.EventArgs e)
        {
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            RecalcuateOutlookPanelHeight(_overlaysTreeControl.Height);
        }

        /// <summary>
        /// Does nothing while collapsed. Otherwise the minimum height becomes content plus header,
        /// the width is kept, and Height snaps to that minimum.
        /// </summary>
        private void RecalcuateOutlookPanelHeight(int height)
        {
            if (!OutlookPanel.IsCollapsed)
            {
                OutlookPanel.MinimumSize = new Size(OutlookPanel.MinimumSize.Width, height + OutlookPanel.HeaderHeight);
                OutlookPanel.Height = OutlookPanel.MinimumSize.Height;
            }
        }

        public void Populate()
        {
            _overlaysTreeControl.Populate();
        }
    }
}
