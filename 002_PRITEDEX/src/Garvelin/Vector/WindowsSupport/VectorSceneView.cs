using Garvelin.Charts.Management;
using Garvelin.Components.Common;
using PRITEDEX.Freedom.Settings;
using Garvelin.Core;

namespace Garvelin.Vector.WindowsSupport
{
    /// <summary>
    /// The handler for when the scene needs painting.
    /// </summary>
    public delegate void VectorScenePaintEventHandler(object sender, VectorScenePaintEventArgs args);
}
