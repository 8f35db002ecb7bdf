namespace Garvelin.ThunderCloud.LiveComms.CommsPacket
{
    /// <summary>
    /// Numbered from zero in declaration order, so reordering members changes their values.
    /// </summary>
    public enum NotificationType
    {
        UserAliasChanged,
        SuperuserChanged,
        TrackingIconChanged,
        GeofenceChanged,
        PointsOfInterestChanged
    }
}
