/*
 * Reads keyed archive chunks by key. KeyedArchiveReader implements it over what
 * KeyedArchiveBuilder writes.
 */
using System;

namespace Garvelin.IO.Archive
{
    public interface IKeyedArchiveReader<T> : IDisposable
    {
        ContentStream GetStream(T key);

        int ContentsCount { get; }

        T[] UnorderedKeys { get; }

        bool ContainsKey(T key);

        IArchiveKeyProvider<T> GetKeyProvider();
    }
}
