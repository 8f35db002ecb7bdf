using Garvelin.Components.ThunderCloud.Client;

namespace Garvelin.Windows.UI.Orbat
{
    /// <summary>
    /// The properties of a control measure plan.
    /// </summary>
    public class ControlMeasurePropertiesForm : OrbatPropertiesForm
    {
        public ControlMeasurePropertiesForm(PlanName plan)
            : base("Control Measure Plan Properties", plan)
        {
        }
    }
}
