/*
 * Event data that carries the new ThunderCloudService status; it is set at construction and
 * handlers can only read it.
 */
using System;

namespace Garvelin.ThunderCloud.Service
{
    public class StatusChangedEventArgs : EventArgs
    {
        public ThunderCloudService.ThunderCloudServiceStatus Status { get; private set; }

        public StatusChangedEventArgs(ThunderCloudService.ThunderCloudServiceStatus status)
        {
            Status = status;
        }
    }
}
