/*
 * Pairs secured archive builders and readers with string, struct or caller-supplied key providers.
 * The create methods open the path with File.Create, which replaces any existing file. The open
 * methods use a read-write native stream unless read-only is requested.
 */
using System.IO;
using Garvelin.IO.Archive;
using Garvelin.IO.Native;

namespace Garvelin.Security.ArchiveReader
{
    public static class SecuredArchiveFactory
    {
        public static IKeyedArchiveBuilder<string> CreateStringKeyedArchive(string path)
        {
            return new SecuredArchiveBuilder<string>(File.Create(path), new StringKeyProvider());
        }

        public static IKeyedArchiveReader<string> OpenStringKeyedArchive(string path)
        {
            // This also opens read-write, so reading the archive can alter the file.
            return new SecuredArchiveReader<string>(NativeFileStream.OpenReadWrite(path), new StringKeyProvider());
        }

        public static IKeyedArchiveBuilder<T> CreateStructKeyedArchive<T>(string path)
            where T : struct
        {
            return new SecuredArchiveBuilder<T>(File.Create(path), new StructKeyProvider<T>());
        }

        public static IKeyedArchiveReader<T> OpenStructKeyedArchive<T>(string path)
            where T : struct
        {
            return new SecuredArchiveReader<T>(NativeFileStream.OpenReadWrite(path), new StructKeyProvider<T>());
        }

        public static IKeyedArchiveBuilder<T> CreateKeyedArchive<T>(string path, IArchiveKeyProvider<T> keyProvider)
        {
            return new SecuredArchiveBuilder<T>(File.Create(path), keyProvider);
        }

        public static IKeyedArchiveReader<T> OpenKeyedArchive<T>(string path, IArchiveKeyProvider<T> keyProvider)
        {
            // Defaults to read-write, which lets the reader rewrite the stored password block on
            // first open.
            return OpenKeyedArchive(path, keyProvider, false);
        }

        public static IKeyedArchiveReader<T> OpenKeyedArchive<T>(string path, IArchiveKeyProvider<T> keyProvider,
            bool readOnly)
        {
            // A read-only stream makes the reader skip rewriting the password and the header.
            return new SecuredArchiveReader<T>(
                readOnly ? NativeFileStream.OpenRead(path) : NativeFileStream.OpenReadWrite(path), keyProvider);
        }
    }
}
