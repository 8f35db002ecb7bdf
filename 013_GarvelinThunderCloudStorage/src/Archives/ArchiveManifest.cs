/*
 * Models an archive manifest as a list of entries, each with a file name, optional timestamp and
 * byte size.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Garvelin.ThunderCloud.Storage.Archives
{
    public class ArchiveManifestEntry
    {
        public string FileName { get; set; }
        public DateTime? Timestamp { get; set; }
        public long Size { get; set; }
    }

    public class ArchiveManifest
    {
        public List<ArchiveManifestEntry> Entries { get; private set; }

        public long? UnzippedSize
        {
            get
            {
                return Entries.Sum(e => e.Size);
            }
        }

        public ArchiveManifest(List<ArchiveManifestEntry> entries)
        {
            // A null list is replaced by an empty one, so Entries is never null and UnzippedSize
            // then gives 0.
            Entries = entries ?? new List<ArchiveManifestEntry>();
        }
    }
}
