namespace Garvelin.IO.Archive
{
    /// <summary>
    /// Maps the keys of a keyed archive to chunk indexes, and saves and loads that map as bytes.
    /// </summary>
    public interface IArchiveKeyProvider<T>
    {
        void AddIndexForKey(T key, int value);

        byte[] GetKeyBytes();

        void LoadKeys(byte[] keyBytes);

        int GetIndexForKey(T key);

        int KeyCount { get; }

        bool ContainsKey(T key);

        /// <summary>
        /// The keys in the order they were added.
        /// </summary>
        T[] UnorderedKeys { get; }
    }
}
