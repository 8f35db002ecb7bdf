/*
 * Builds a secured archive by writing entries into an ordinary keyed archive in a temporary file,
 * with its key table encrypted under a random per-archive password. The final stream is assembled
 * only in Dispose: a header, then the temporary file's bytes, then the password encrypted by
 * SecurityService. Dispose must therefore be called for anything to reach the target stream. All
 * Add methods and ContentsCount pass straight to the inner builder.
 */
using Garvelin.Components.Common;
using Garvelin.IO.Archive;
using System;
using System.IO;
using Garvelin.IO;

namespace Garvelin.Security.ArchiveReader
{
    public class SecuredArchiveBuilder<T> : IKeyedArchiveBuilder<T>
    {
        [NotNull] private string _password;
        [NotNull] private readonly Stream _wrappedStream;

        private SecurityHeader _header;

        [NotNull] private KeyedArchiveBuilder<T> _innerArchive;

        private string _innerArchivePath;

        public SecuredArchiveBuilder([NotNull] Stream stream, [NotNull] IArchiveKeyProvider<T> keyProvider)
        {
            _wrappedStream = stream;
            // A random GUID string is 36 characters long, and the reader checks for that length
            // when it decrypts the stored password.
            _password = System.Guid.NewGuid().ToString();

            _innerArchivePath = FileHelper.GetTempFileName();
            _innerArchive = new KeyedArchiveBuilder<T>(File.Create(_innerArchivePath),
                new SecureKeyProvider<T>(keyProvider, _password));
        }

        public void Dispose()
        {
            // Disposing the inner builder first finishes and closes the temporary file, so its
            // full length can be read.
            _innerArchive.Dispose();

            using (var temporaryFileStream = File.OpenRead(_innerArchivePath))
            {
                _header = new SecurityHeader();
                _header.GenerateMagicNumber();
                // This length decides where the password starts: at the header size plus this
                // length.
                _header.ContentLength = (uint)temporaryFileStream.Length;

                var encryptedPassword = SecurityService.GlobalEncrypt(_password);
                _header.PasswordLength = (uint)encryptedPassword.Length;

                StreamHelper.WriteBytes(_wrappedStream, _header.StructToBuffer());
                StreamHelper.Copy(temporaryFileStream, 0, _header.ContentLength, _wrappedStream);
                StreamHelper.WriteBytes(_wrappedStream, encryptedPassword);
            }

            // The temporary file is removed only after its bytes are copied, and the target stream
            // is disposed last.
            File.Delete(_innerArchivePath);

            _wrappedStream.Dispose();
        }

        public void AddFile(T key, string path)
        {
            _innerArchive.AddFile(key, path);
        }

        public void AddBytes(T key, byte[] bytes)
        {
            _innerArchive.AddBytes(key, bytes);
        }

        public void AddStream(T key, Stream stream)
        {
            _innerArchive.AddStream(key, stream);
        }

        public void AddString(T key, string content)
        {
            _innerArchive.AddString(key, content);
        }

        public void AddStructure<TV>(T key, TV structure) where TV : struct
        {
            _innerArchive.AddStructure(key, structure);
        }

        public void AddStructureArray<TV>(T key, TV[] structures) where TV : struct
        {
            _innerArchive.AddStructureArray(key, structures);
        }

        public int ContentsCount => _innerArchive.ContentsCount;
    }
}
