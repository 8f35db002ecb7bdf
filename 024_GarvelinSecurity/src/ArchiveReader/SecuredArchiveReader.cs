/*
 * Opens a secured archive. It reads and checks the header, recovers the archive password from the
 * block after the content, and exposes the content region as an inner keyed archive whose key
 * table is decrypted with that password. If the stored password is not yet in the global form and
 * the stream is writable, the password is re-encrypted and written back, followed by the user's
 * name and email, and the header is rewritten. All lookups and Dispose then go through the inner
 * reader.
 */
using Garvelin.Components.Common;
using Garvelin.IO;
using Garvelin.IO.Archive;
using Garvelin.IO.Native;
using System;
using System.IO;
using System.Text;
using Garvelin.Common.Helpers;
using PRITEDEX.Freedom.Settings;

namespace Garvelin.Security.ArchiveReader
{
    public class SecuredArchiveReader<T> : IKeyedArchiveReader<T>
    {
        [NotNull] private readonly Stream _wrappedStream;

        private SecurityHeader _header;

        [NotNull] private readonly KeyedArchiveReader<T> _innerArchive;
        public SecuredArchiveReader([NotNull] Stream stream, [NotNull] IArchiveKeyProvider<T> keyProvider)
        {
            _wrappedStream = stream;

            _header = StreamHelper.ReadBytes(_wrappedStream, SecurityHeader.Size).BufferToStruct<SecurityHeader>();
            // Rejects any stream whose first four bytes do not match the header's magic bytes.
            if (!_header.IsMagicNumberValid)
            {
                throw new InvalidOperationException("Stream is not a secure archive.");
            }

            // The password must be recovered before the inner reader is built, because the key
            // table is decrypted with it.
            var password = GetPassword();

            var contentStream = new ContentStream(_wrappedStream, _header.ContentStart, _header.ContentLength);

            // A provider that is already a SecureKeyProvider is used as it is, with its own
            // password. Any other provider is wrapped with the password read from the file.
            var keyProviderAsSecureKeyProvider = keyProvider as SecureKeyProvider<T> ??
                                                 new SecureKeyProvider<T>(keyProvider, password);

            _innerArchive = new KeyedArchiveReader<T>(contentStream, keyProviderAsSecureKeyProvider);
        }

        public SecuredArchiveReader(string path, [NotNull] IArchiveKeyProvider<T> keyProvider)
            : this(NativeFileStream.OpenRead(path), keyProvider)
        {
        }

        private string GetPassword()
        {
            var encryptedPassword = StreamHelper.ReadBytes(_wrappedStream, _header.PasswordStart,
                (int)_header.PasswordLength);

            // Check if this password is already encrypted with GlobalSymmetricEncrypt
            var decryptedPassword = EncryptionManager.GlobalSymmetricDecrypt(encryptedPassword, false);
            // A result of exactly 36 bytes is taken as a password already in the global form,
            // matching the length of a GUID string as the builder creates it.
            if (decryptedPassword != null && decryptedPassword.Length == 36)
            {
                return decryptedPassword.GetString(Encoding.UTF8);
            }

            // Otherwise the older forms are tried: user decryption first, then local decryption if
            // that returns null.
            decryptedPassword = SecurityService.UserDecrypt(encryptedPassword) ??
                                EncryptionManager.LocalSymmetricDecrypt(encryptedPassword);

            // Encrypt it using our new algorithm, and immediately save it
            if (_wrappedStream.CanWrite)
            {
                encryptedPassword = EncryptionManager.GlobalSymmetricEncrypt(decryptedPassword, false);

                _wrappedStream.Seek(_header.PasswordStart, SeekOrigin.Begin);
                _wrappedStream.Write(encryptedPassword, 0, encryptedPassword.Length);

                var identifyingBytes = Encoding.UTF8.GetBytes(
                    $"{ApplicationSettings.Current.FirstName} {ApplicationSettings.Current.LastName} {ApplicationSettings.Current.EmailAddress}");
                // These trailing bytes follow the new password but are not counted in
                // PasswordLength, so GetPassword never reads them back.
                _wrappedStream.Write(identifyingBytes, 0, identifyingBytes.Length);

                // Save the modified Header
                _header.PasswordLength = (uint)encryptedPassword.Length;
                _wrappedStream.Seek(0, SeekOrigin.Begin);
                StreamHelper.WriteBytes(_wrappedStream, _header.StructToBuffer());
            }

            return decryptedPassword.GetString(Encoding.UTF8);
        }

        public void Dispose()
        {
            _innerArchive.Dispose();
            _wrappedStream.Dispose();
        }

        public ContentStream GetStream(T key)
        {
            return _innerArchive.GetStream(key);
        }

        public int ContentsCount => _innerArchive.ContentsCount;

        public T[] UnorderedKeys => _innerArchive.UnorderedKeys;

        public bool ContainsKey(T key)
        {
            return _innerArchive.ContainsKey(key);
        }

        public IArchiveKeyProvider<T> GetKeyProvider()
        {
            return _innerArchive.GetKeyProvider();
        }
    }
}
