/*
 * Whiteboard settings section with only the inherited verbose logging switch.
 */
using System;

namespace ThunderCloudServiceHost
{
    [Serializable]
    public class WhiteboardSettings : ServiceSettings
    {
        public WhiteboardSettings()
        {
        }
    }
}
