/*
 * Holds one constant string naming the geofence audit user.
 */
namespace Garvelin.ThunderCloud.Client.Constants
{
    public static class GeofenceAudit
    {
        public const string Username = "GeofenceAudit";
    }
}
