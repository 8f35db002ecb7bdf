using Garvelin.Core;

namespace Garvelin.Windows.UI.Orbat
{
    /// <summary>
    /// The properties of an ORBAT player: identities, callsign, force, role, status and position.
    /// </summary>
    public class PlayerPropertiesForm : OrbatPropertiesForm
    {
        public PlayerPropertiesForm(OrbatPlayer player)
            : base("Player Properties: " + player?.Name, player)
        {
        }
    }
}
