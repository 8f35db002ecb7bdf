/*
 * Image button cell whose LoadImages override sets its tooltip to appending a waypoint and assigns
 * the base cell's images.
 */
using Garvelin.Windows.UI.Properties;

namespace Garvelin.Windows.UI.UserControls
{
    public class DataGridViewRouteAppendButton : DataGridViewImageButtonCell
    {
        public override void LoadImages()
        {
            this.ToolTipText = "Append Waypoint";
            // Hot, normal and disabled states share one bitmap, so the button looks alike in each
            // state.
            _buttonImageHot = Resources.routeappend_button;
            _buttonImageNormal = Resources.routeappend_button;
            _buttonImageDisabled = Resources.routeappend_button;
        }
    }
}
