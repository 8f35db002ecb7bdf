/*
 * Round-trips data through the archive formats. A string-keyed archive of a structure, a string
 * and bytes is read back by key. An indexed archive of an int array and a string is read by chunk
 * index and by record range. Another indexed archive is edited with ArchiveEditor, where one chunk
 * shrinks, one grows and one is appended. Each test writes a temporary file, closes the builder or
 * editor before opening a reader, and deletes the file after its checks.
 */
using System.IO;
using System.Text;
using Garvelin.IO.Archive;
using Xunit;

namespace Garvelin.MissionControl.Tests.IO
{
    public class ArchiveTests
    {
        [Fact]
        public void KeyedArchiveReadsBackEachEntryByKey()
        {
            var path = Path.GetTempFileName();
            // The using block closes the builder before the same path is opened for reading.
            using (var builder = ArchiveFactory.CreateStringKeyedArchive(path))
            {
                builder.AddStructure("version", 1U);
                builder.AddString("xml", "<Aircraft />");
                builder.AddBytes("image", new byte[] { 1, 2, 3 });
            }

            using (var reader = ArchiveFactory.OpenStringKeyedArchive(path, true))
            {
                Assert.Equal(3, reader.ContentsCount);
                // Despite the property's name, the keys are expected in the order they were added.
                Assert.Equal(new[] { "version", "xml", "image" }, reader.UnorderedKeys);
                // Read as uint to match the 1U stored.
                Assert.Equal(1U, reader.GetStream("version").GetStructure<uint>());
                Assert.Equal("<Aircraft />", reader.GetStream("xml").GetString());
                Assert.Equal(new byte[] { 1, 2, 3 }, reader.GetStream("image").GetBytes());
                Assert.False(reader.ContainsKey("missing"));
            }
            File.Delete(path);
        }

        [Fact]
        public void IndexedArchiveChunksAreReadByIndexAndRecord()
        {
            var path = Path.GetTempFileName();
            using (var builder = IndexedArchiveBuilder.CreateArchive(path))
            {
                builder.AddStructureArray(new[] { 10, 20, 30, 40 });
                builder.AddString("search");
            }

            using (var reader = IndexedArchiveReader.OpenReadInMemory(path))
            {
                Assert.Equal(2, reader.ContentsCount);
                // Arguments 1 and 2 select the second and third records of the four-int chunk, 20
                // and 30.
                Assert.Equal(new[] { 20, 30 }, reader.GetContentStream(0).GetStructureArray<int>(1, 2));

                var stream = reader.GetContentStream(1);
                var text = new byte[6];
                stream.Seek(0, SeekOrigin.Begin);
                // Up to 10 bytes are asked for and 6 are expected, the UTF-8 length of "search",
                // as the stream ends with its chunk.
                Assert.Equal(6, stream.Read(text, 0, 10));
                Assert.Equal("search", Encoding.UTF8.GetString(text));
            }
            File.Delete(path);
        }

        [Fact]
        public void EditedChunksOverwriteInPlaceOrMoveToTheEnd()
        {
            var path = Path.GetTempFileName();
            using (var builder = IndexedArchiveBuilder.CreateArchive(path))
            {
                builder.AddBytes(new byte[] { 1, 2, 3, 4 });
                builder.AddString("short");
            }

            using (var editor = new ArchiveEditor(path))
            {
                // Chunk 0 shrinks from four bytes to two; chunk 1 grows from five bytes to
                // thirteen.
                editor.ReplaceChunk(0, new MemoryStream(new byte[] { 9, 9 }));
                editor.ReplaceChunk(1, new MemoryStream(Encoding.UTF8.GetBytes("a longer text")));
                // The appended chunk becomes index 2.
                editor.AppendChunk(new MemoryStream(new byte[] { 7 }));
            }

            // Opened from the file, so the edits must have been written out when the editor was
            // disposed.
            using (var reader = IndexedArchiveReader.OpenRead(path, false))
            {
                Assert.Equal(3, reader.ContentsCount);
                Assert.Equal(new byte[] { 9, 9 }, reader.GetContentStream(0).GetBytes());
                Assert.Equal("a longer text", reader.GetContentStream(1).GetString());
                Assert.Equal(new byte[] { 7 }, reader.GetContentStream(2).GetBytes());
            }
            File.Delete(path);
        }
    }
}
