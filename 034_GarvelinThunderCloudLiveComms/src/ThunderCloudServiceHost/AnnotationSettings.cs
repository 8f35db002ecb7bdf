/*
 * Annotation settings section with only the inherited verbose logging switch.
 */
using System;

namespace ThunderCloudServiceHost
{
    [Serializable]
    public class AnnotationSettings : ServiceSettings
    {
        public AnnotationSettings()
        {
        }
    }
}
