/*
 * Image button cell whose LoadImages override sets its tooltip to routing to a waypoint and
 * assigns the base cell's images.
 */
using Garvelin.Windows.UI.Properties;

namespace Garvelin.Windows.UI.UserControls
{
    public class DataGridViewRouteToButton : DataGridViewImageButtonCell
    {
        public override void LoadImages()
        {
            this.ToolTipText = "Route To Waypoint";
            // Hot, normal and disabled states share one bitmap, so the button looks alike in each
            // state.
            _buttonImageHot = Resources.routeto_button;
            _buttonImageNormal = Resources.routeto_button;
            _buttonImageDisabled = Resources.routeto_button;
        }
    }
}
