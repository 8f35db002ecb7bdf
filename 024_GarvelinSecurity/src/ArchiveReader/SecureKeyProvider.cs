/*
 * Wraps another key provider so that the key table it serializes is encrypted with a password,
 * while every index lookup, count and key query is passed straight through. GetKeyBytes encrypts
 * the wrapped provider's bytes and LoadKeys decrypts them before handing them on, so both sides
 * need the same password for the table to round-trip.
 */
using Garvelin.Components.Common;
using Garvelin.IO.Archive;

namespace Garvelin.Security.ArchiveReader
{
    public class SecureKeyProvider<T> : IArchiveKeyProvider<T>
    {
        [NotNull] private readonly IArchiveKeyProvider<T> _wrappedProvider;
        [NotNull] private readonly string _password;

        public SecureKeyProvider([NotNull] IArchiveKeyProvider<T> wrappedProvider, [NotNull] string password)
        {
            _wrappedProvider = wrappedProvider;
            _password = password;
        }

        public void AddIndexForKey(T key, int value)
        {
            _wrappedProvider.AddIndexForKey(key, value);
        }

        public byte[] GetKeyBytes()
        {
            return EncryptionManager.SymmetricEncrypt(_wrappedProvider.GetKeyBytes(), _password);
        }

        public void LoadKeys(byte[] keyBytes)
        {
            // Decrypts first, so the wrapped provider only ever sees plain key bytes.
            _wrappedProvider.LoadKeys(EncryptionManager.SymmetricDecrypt(keyBytes, _password).GetArray());
        }

        public int GetIndexForKey(T key)
        {
            return _wrappedProvider.GetIndexForKey(key);
        }

        public int KeyCount => _wrappedProvider.KeyCount;

        public bool ContainsKey(T key)
        {
            return _wrappedProvider.ContainsKey(key);
        }

        public T[] UnorderedKeys => _wrappedProvider.UnorderedKeys;
    }
}
