/*
 * Plain property bag holding a file's modification time, length and ETag.
 */
using System;

namespace Garvelin.ThunderCloud.Storage.Utilities;

public class FileMetadata
{
    public DateTime LastModified { get; set; }
    public long Length { get; set; }
    public string? ETag { get; set; }
}
