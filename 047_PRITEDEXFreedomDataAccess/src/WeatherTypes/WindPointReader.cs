using System;
using System.IO;
using System.Net;
using Garvelin.IO.Archive;

namespace PRITEDEX.Freedom.DataAccess.WeatherTypes
{
    /// <summary>
    /// A wind forecast archive: a string-keyed archive with one <see cref="WindPointCategoryReader"/>
    /// grid per altitude in feet (key "2000", ...) and metadata under keys that start with "_"
    /// (_DATEGENERATED: yyyyMMddHHmmss).
    /// </summary>
    public class WindPointReader : IDisposable
    {
        private readonly KeyedArchiveReader<string> _archive;

        public WindPointReader(KeyedArchiveReader<string> archive)
        {
            _archive = archive;
        }

        /// <summary>
        /// Downloads the whole archive and reads it from memory.
        /// </summary>
        public static WindPointReader FromUrl(string url)
        {
            using (var client = new WebClient())
            {
                var stream = new MemoryStream(client.DownloadData(url));
                return new WindPointReader(new KeyedArchiveReader<string>(new ArchiveReader(stream), new StringKeyProvider()));
            }
        }

        public string[] UnorderedKeys
        {
            get { return _archive.UnorderedKeys; }
        }

        public ContentStream GetStream(string key)
        {
            return _archive.GetStream(key);
        }

        public WindPointCategoryReader GetCategory(string name)
        {
            return new WindPointCategoryReader(_archive.GetStream(name));
        }

        public void Dispose()
        {
            _archive.Dispose();
        }
    }
}
