/*
 * Says whether storage is on premises or in the cloud.
 */
namespace Garvelin.ThunderCloud.Storage.StorageResolver
{
    public enum StorageLocation
    {
        OnPrem,
        Cloud
    }
}
