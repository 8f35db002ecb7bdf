using Garvelin.Components.ThunderCloud.Client;

namespace Garvelin.Windows.UI.Orbat
{
    /// <summary>
    /// The properties of an obstacle of the situational picture.
    /// </summary>
    public class ObstaclePropertiesForm : OrbatPropertiesForm
    {
        public ObstaclePropertiesForm(Obstacle obstacle)
            : base("Obstacle Properties", obstacle)
        {
        }
    }
}
