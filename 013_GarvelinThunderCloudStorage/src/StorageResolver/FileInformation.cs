/*
 * Plain property bag describing a stored file: key, name, size and UTC modification time.
 */
using System;

namespace Garvelin.ThunderCloud.Storage.StorageResolver;

public class FileInformation
{
    public string? Key { get; set; }
    public string? Name { get; set; }
    public long Length { get; set; }
    public DateTime LastModifiedUtc { get; set; }
}
