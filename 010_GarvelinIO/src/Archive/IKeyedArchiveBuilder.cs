/*
 * Adds content to an archive under a key, one chunk per call. KeyedArchiveBuilder implements it,
 * and disposing it finishes the archive by writing the keys.
 */
using System;
using System.IO;

namespace Garvelin.IO.Archive
{
    public interface IKeyedArchiveBuilder<T> : IDisposable
    {
        void AddFile(T key, string path);

        void AddBytes(T key, byte[] bytes);

        void AddStream(T key, Stream stream);

        void AddString(T key, string content);

        void AddStructure<TV>(T key, TV structure) where TV : struct;

        void AddStructureArray<TV>(T key, TV[] structures) where TV : struct;

        int ContentsCount { get; }
    }
}
