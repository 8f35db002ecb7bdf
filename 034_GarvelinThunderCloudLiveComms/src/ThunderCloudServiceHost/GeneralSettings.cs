/*
 * Empty settings section that does not derive from ServiceSettings.
 */
using System;

namespace ThunderCloudServiceHost
{
    [Serializable]
    public class GeneralSettings
    {
        public GeneralSettings()
        {
        }
    }
}
