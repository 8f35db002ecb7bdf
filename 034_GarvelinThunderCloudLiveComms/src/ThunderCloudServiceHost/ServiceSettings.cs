/*
 * Common base for service sections that adds a verbose logging switch and shallow copying.
 */
using System;

namespace ThunderCloudServiceHost
{
    [Serializable]
    public abstract class ServiceSettings : ICloneable
    {
        public bool VerboseLogging
        { get; set; }

        public object Clone()
        {
            // MemberwiseClone keeps the runtime type, so cloning a LocationSettings yields a
            // LocationSettings.
            return MemberwiseClone();
        }

        protected ServiceSettings()
        {
        }
    }
}
