using System.Windows.Forms;
using Garvelin.Core;
using PRITEDEX.Freedom.Desktop.UI.UserControls;

namespace Garvelin.Windows.UI.Sidebar
{
    /// <summary>
    /// The map filters of ground mode: the user's own layers only (map annotations, points of
    /// interest, map documents), each ticked when shown. A tick is saved and the map redrawn.
    /// </summary>
    public class GroundModeFiltersControl : UserControl
    {
        private readonly TreeView _treeViewLayers;

        public GroundModeFiltersControl()
        {
            _treeViewLayers = new TreeView { Dock = DockStyle.Fill, CheckBoxes = true, ShowLines = false, ShowRootLines = false, BorderStyle = BorderStyle.None };
            Controls.Add(_treeViewLayers);
        }

        internal Map Map { get; set; }

        /// <summary>
        /// Ticks the layers as the settings have them.
        /// </summary>
        internal void ReloadTreeLayers()
        {
            _treeViewLayers.AfterCheck -= TreeViewLayers_AfterCheck;
            _treeViewLayers.Nodes.Clear();
            _treeViewLayers.Nodes.Add("Annotations", "Map Annotations").Checked = SettingsManager.ShowMapAnnotations;
            _treeViewLayers.Nodes.Add("PointsOfInterest", "Points Of Interest").Checked = !SettingsManager.HidePointsOfInterest;
            _treeViewLayers.Nodes.Add("Documents", "Map Documents").Checked = !SettingsManager.HideDocumentsOnMap;
            _treeViewLayers.AfterCheck += TreeViewLayers_AfterCheck;
        }

        private void TreeViewLayers_AfterCheck(object sender, TreeViewEventArgs e)
        {
            switch (e.Node.Name)
            {
                case "Annotations":
                    SettingsManager.ShowMapAnnotations = e.Node.Checked;
                    break;
                case "PointsOfInterest":
                    SettingsManager.HidePointsOfInterest = !e.Node.Checked;
                    break;
                case "Documents":
                    SettingsManager.HideDocumentsOnMap = !e.Node.Checked;
                    break;
            }

            Map?.MapEngine.RedrawVectorImage();
            Map?.MapEngine.RefreshDynamicLayer();
        }
    }
}
