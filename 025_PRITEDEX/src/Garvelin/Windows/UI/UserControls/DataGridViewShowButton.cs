/*
 * Image button cell whose LoadImages override sets its tooltip to showing on the map and assigns
 * the base cell's images.
 */
using Garvelin.Windows.UI.Properties;

namespace Garvelin.Windows.UI.UserControls
{
    public class DataGridViewShowButton : DataGridViewImageButtonCell
    {
        public override void LoadImages()
        {
            this.ToolTipText = "Show On Map";
            // Hot, normal and disabled states share one bitmap, so the button looks alike in each
            // state.
            _buttonImageHot = Resources.view_button;
            _buttonImageNormal = Resources.view_button;
            _buttonImageDisabled = Resources.view_button;
        }
    }
}
