/*
 * Edits an archive file, either by rebuilding it or in place. ReplaceDataInArchive streams every
 * chunk of an existing archive into a new archive at a temporary path, puts the given bytes at one
 * index, and then moves the new file over the old one. An editor instance reads the header and
 * content table once and keeps them in memory. ReplaceChunk overwrites a chunk in its slot when
 * the new data fits. Otherwise AppendStream writes the data where the table was, then rewrites the
 * whole table after it and the header at offset 0.
 */
using System;
using System.IO;
using Garvelin.Components.Common;
using Garvelin.IO.Native;

namespace Garvelin.IO.Archive
{
    public class ArchiveEditor : IDisposable
    {
        private ArchiveContentHeader[] _contentHeaders;
        private ArchiveHeader _header;
        private readonly Stream _writeStream;

        public static void ReplaceDataInArchive([NotNull] string archivePath, int fileIndex, byte[] data)
        {
            var tempPath = FileHelper.GetTempFileName();

            // The builder's using block closes before the move below, so the temporary archive
            // already has its header and table written when it replaces the original.
            using (var builder = IndexedArchiveBuilder.CreateArchive(tempPath))
            {
                using (var reader = IndexedArchiveReader.OpenRead(archivePath, false))
                {
                    for (int i = 0, count = reader.ContentsCount; i < count; i++)
                    {
                        if (i != fileIndex)
                        {
                            // Chunks are copied in order, so every index keeps its position; if
                            // fileIndex is outside 0..count-1, every chunk is copied unchanged and
                            // data is not written.
                            builder.AddBytes(reader.GetContentStream(i).GetBytes());
                        }
                        else
                        {
                            builder.AddBytes(data);
                        }
                    }
                }
            }

            FileHelper.DeleteFile(archivePath);
            File.Move(tempPath, archivePath);
        }


        public ArchiveEditor(string path)
        {
            // The reader is disposed before the file is opened for writing, so the two never hold
            // the file at the same time.
            using (var reader = ArchiveReader.OpenRead(path, false))
            {
                _contentHeaders = reader.GetContentHeaders();
                _header = reader.Header;
            }

            _writeStream = File.OpenWrite(path);
        }

        public void Dispose()
        {
            _writeStream.Dispose();
        }

        public unsafe void ReplaceChunk(int index, [NotNull] Stream replacement)
        {
            var contentHeader = _contentHeaders[index];
            // A replacement that fits keeps the chunk's offset. Example: a 100-byte chunk at
            // offset 40 replaced by 60 bytes writes bytes 40..99, the entry becomes (40, 60), and
            // bytes 100..139 stay in the file but nothing refers to them.
            if (replacement.Length <= contentHeader.ContentLength)
            {
                _writeStream.Seek(contentHeader.ContentOffset, SeekOrigin.Begin);
                StreamHelper.Copy(replacement, 0, replacement.Length, _writeStream);
                _contentHeaders[index] = contentHeader = new ArchiveContentHeader(contentHeader.ContentOffset,
                    (uint) replacement.Length);
                var data = new byte[sizeof (ArchiveContentHeader)];
                ValueTypeHelper.StructToBuffer(contentHeader, data, 0);
                // Only this one table entry is rewritten; it sits at the table offset plus index
                // times the entry size.
                var offsetOfOffsetInArchive = _header.ContentTableOffset +
                                              index*sizeof (ArchiveContentHeader);
                _writeStream.Seek(offsetOfOffsetInArchive, SeekOrigin.Begin);
                _writeStream.Write(data, 0, sizeof (ArchiveContentHeader));
            }
            else
            {
                AppendStream(index, replacement);
            }
        }

        private unsafe void AppendStream(int index, Stream replacement)
        {
            // The new data overwrites the old table, which is then rewritten from memory after it.
            // Example: a table at 1000 and 300 new bytes put the data at 1000..1299 and the table
            // at 1300, and the header's table offset becomes 1300.
            _writeStream.Seek(_header.ContentTableOffset, SeekOrigin.Begin);
            StreamHelper.Copy(replacement, 0, replacement.Length, _writeStream);
            _contentHeaders[index] = new ArchiveContentHeader(_header.ContentTableOffset,
                (uint) replacement.Length);
            var newTableOffset = (uint) (_header.ContentTableOffset + replacement.Length);
            _writeStream.Seek(newTableOffset, SeekOrigin.Begin);
            var buffer = ValueTypeHelper.StructArrayToBuffer(_contentHeaders);
            _writeStream.Write(buffer, 0, buffer.Length);
            // The header is written last, once the table is already at its new offset.
            _header = ArchiveHeader.Create(newTableOffset);
            _writeStream.Seek(0, SeekOrigin.Begin);
            _writeStream.Write(ValueTypeHelper.StructToBuffer(_header), 0, sizeof (ArchiveHeader));
        }

        public void AppendChunk(Stream stream)
        {
            // The new chunk's index is the old count; AppendStream then writes its data and the
            // enlarged table.
            Array.Resize(ref _contentHeaders, _contentHeaders.Length + 1);
            _contentHeaders[_contentHeaders.Length - 1] = new ArchiveContentHeader(_header.ContentTableOffset, (uint)stream.Length);
            AppendStream(_contentHeaders.Length - 1, stream);
        }
    }
}
