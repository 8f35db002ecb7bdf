/*
 * Creates and opens keyed archives. Builders wrap File.Create, and readers wrap
 * ArchiveReader.OpenRead. Each method pairs the stream with a key provider: a string provider, a
 * struct provider for T, or one the caller passes in.
 */
using System.IO;
using Garvelin.IO.Native;

namespace Garvelin.IO.Archive
{
    public static class ArchiveFactory
    {
        public static KeyedArchiveBuilder<string> CreateStringKeyedArchive(string path)
        {
            // File.Create truncates an existing file at this path, so any archive already there is
            // overwritten.
            return new KeyedArchiveBuilder<string>(File.Create(path), new StringKeyProvider());
        }

        public static KeyedArchiveReader<string> OpenStringKeyedArchive(string path, bool buffer)
        {
            // Only the string-keyed open checks for a spoof archive first. When one exists, it
            // reads through SpoofArchiveStream instead of the file, and the buffer flag is not
            // used.
            if (SpoofArchiveStream.HasSpoofArchive(path))
                return new KeyedArchiveReader<string>(new ArchiveReader(new SpoofArchiveStream(path)),
                    new StringKeyProvider());
            return new KeyedArchiveReader<string>(ArchiveReader.OpenRead(path, buffer), new StringKeyProvider());
        }

        public static KeyedArchiveBuilder<T> CreateStructKeyedArchive<T>(string path) where T : struct
        {
            return new KeyedArchiveBuilder<T>(File.Create(path), new StructKeyProvider<T>());
        }

        public static KeyedArchiveReader<T> OpenStructKeyedArchive<T>(string path, bool buffer) where T : struct
        {
            return new KeyedArchiveReader<T>(ArchiveReader.OpenRead(path, buffer), new StructKeyProvider<T>());
        }

        public static KeyedArchiveBuilder<T> CreateKeyedArchive<T>(string path, IArchiveKeyProvider<T> keyProvider)
        {
            return new KeyedArchiveBuilder<T>(File.Create(path), keyProvider);
        }

        public static KeyedArchiveReader<T> OpenKeyedArchive<T>(string path, IArchiveKeyProvider<T> keyProvider,
            bool buffer)
        {
            return new KeyedArchiveReader<T>(ArchiveReader.OpenRead(path, buffer), keyProvider);
        }
    }
}
