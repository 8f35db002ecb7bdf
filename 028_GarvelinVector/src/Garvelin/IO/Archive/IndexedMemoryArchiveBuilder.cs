using System;
using System.IO;
using System.Text;
using Garvelin.Components.Common;

namespace Garvelin.IO.Archive
{
	using Size = UInt32;

	/// <summary>
	/// A tool for constructing 'archive' files that can be easily updated live.
	/// </summary>
	internal sealed class IndexedMemoryArchiveBuilder : IDisposable
	{
		#region Fields

		[NotNull]
		private readonly Stream _outputStream;

		[NotNull]
		private readonly Stream _contentHeadersStream;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="IndexedMemoryArchiveBuilder"/> class.
		/// </summary>
		/// <param name="outputStream"><see cref="Stream"/> to write data to.</param>
		public IndexedMemoryArchiveBuilder([NotNull] Stream outputStream)
		{
			_outputStream = outputStream;
			// Checked up front so an unwritable stream fails here rather than on the first add.
			if (!_outputStream.CanWrite)
			{
				throw new InvalidOperationException("Cannot write to a stream");
			}
			
			_contentHeadersStream = new MemoryStream();

			// Write an archive header (even if it's a bit dodgy) so that we don't have to regenerate the whole archive if any additional data is inserted in future
			Byte[] dummyArchiveHeader = new Byte[ArchiveHeader.Size];
			// Reserving the header space first keeps every content offset fixed, so the real
			// header can later overwrite these bytes in place.
			_outputStream.Write(dummyArchiveHeader, 0, dummyArchiveHeader.Length);
		}

		#endregion
		
		#region Static methods

		/// <summary>
		/// Shortcut method for creating an archive backed by a new <see cref="MemoryStream"/>.
		/// </summary>
		public static IndexedMemoryArchiveBuilder CreateArchive()
		{
			// The caller reads the finished bytes through OutputStream after disposing.
			return new IndexedMemoryArchiveBuilder(new MemoryStream());
		}

		#endregion

		#region Public methods

		/// <inheritdoc cref="AddBytes(Byte[],Int32,Int32)"/>
		public Int32 AddBytes([NotNull] Byte[] bytes)
		{
			return AddBytes(bytes, 0, bytes.Length);
		}

		/// <inheritdoc cref="AddBytes(Byte[],Int32,Int32)"/>
		public Int32 AddBytes([NotNull] Byte[] bytes, Int32 start, Int32 length)
		{
			// The offset is taken before writing, so it points at the first byte of this content.
			// Offsets are 32-bit, so an output beyond UInt32.MaxValue bytes would truncate them.
			ArchiveContentHeader contentHeader = new ArchiveContentHeader((UInt32)_outputStream.Length, (UInt32)length);

			_outputStream.Write(bytes, start, length);

			return AddHeader(contentHeader);
		}

		/// <inheritdoc cref="AddBytes(Byte[],Int32,Int32)"/>
		public Int32 AddStream([NotNull] Stream stream)
		{
			// The whole source stream is copied from position 0 regardless of its current
			// position, so its full length is recorded.
			ArchiveContentHeader contentHeader = new ArchiveContentHeader((UInt32)_outputStream.Length, (UInt32)stream.Length);

			StreamHelper.Copy(stream, 0, stream.Length, _outputStream);

			return AddHeader(contentHeader);
		}

		/// <inheritdoc cref="AddBytes(System.Byte[],System.Int32,System.Int32)"/>
		public Int32 AddString([NotNull] String content)
		{
			return AddBytes(Encoding.UTF8.GetBytes(content));
		}

		/// <inheritdoc cref="AddBytes(Byte[],Int32,Int32)"/>
		public Int32 AddStructure<T>(T structure) where T : struct
		{
			return AddBytes(ValueTypeHelper.StructToBuffer(structure));
		}

		/// <inheritdoc cref="AddBytes(Byte[],Int32,Int32)"/>
		public Int32 AddStructureArray<T>([NotNull] T[] structures) where T : struct
		{
			return AddBytes(ValueTypeHelper.StructArrayToBuffer(structures));
		}

		/// <inheritdoc cref="AddBytes(Byte[],Int32,Int32)"/>
		public Int32 AddHeader(ArchiveContentHeader contentHeader)
		{
			// Sanity check
			if (_contentHeadersStream.Position != _contentHeadersStream.Length)
			{
				throw new InvalidOperationException("Content Headers stream out of sync");
			}
			// Each content must be appended at the current end of the output, so its offset plus
			// length has to equal the stream length; any out-of-band write or seek breaks this
			// check.
			if (_outputStream.Position != _outputStream.Length || _outputStream.Length != contentHeader.ContentOffset + contentHeader.ContentLength)
			{
				throw new InvalidOperationException("Output stream out of sync");
			}

			// The header is only recorded after the bytes are written; if the sync check throws,
			// the content bytes stay in the output without a table entry.
			StreamHelper.WriteBytes(_contentHeadersStream, ValueTypeHelper.StructToBuffer(contentHeader));

			// The number of the content we've added (not individual bytes)
			return ContentsCount - 1;
		}

		/// <summary>
		/// How many contents have been added.
		/// </summary>
		public Int32 ContentsCount
		{
			get
			{
				// Every header record is the same fixed size, so the count is the table length
				// divided by it; e.g. three records give three.
				return (Int32)(_contentHeadersStream.Length / ArchiveContentHeader.Size);
			}
		}

		#endregion
		
		#region IDisposable implementation

		/// <inheritdoc cref="IDisposable.Dispose"/>
		public void Dispose()
		{
			// Dispose is what finalises the archive, so the output stream is incomplete until it
			// runs. Calling it twice would copy from an already closed header buffer.
			FinaliseArchive();
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Finalises the archive, building an archive header and content table.
		/// <para>
		/// Until this is called, an IndexedMemoryArchiveBuilder is invalid.
		/// </para>
		/// </summary>
		private void FinaliseArchive()
		{
			// Header fields are 32-bit, so a longer archive cannot be described.
			if (_outputStream.Length > UInt32.MaxValue)
			{
				throw new InvalidOperationException("Archive is too large to be used.");
			}

			ArchiveHeader archiveHeader = ArchiveHeader.Create((Size)_outputStream.Length);
			Byte[] header = ValueTypeHelper.StructToBuffer(archiveHeader);
			// The header is written over the reserved zero bytes at the start; content data after
			// it is untouched.
			_outputStream.Seek(0, SeekOrigin.Begin);
			_outputStream.Write(header, 0, header.Length);
			
			// Write content headers to the output stream AFTER the archive header
			StreamHelper.Copy(_contentHeadersStream, 0, _contentHeadersStream.Length, _outputStream, archiveHeader.ContentTableOffset);

			// We're done with the temporary content headers buffer now - we can release it to save space (rather than rely on the Garbage Collector)
			_contentHeadersStream.Close();
		}

		#endregion

		#region Public properties

		/// <summary>
		/// The finalised archive data as a single <see cref="Stream"/>.
		/// 
		/// WARNING: Is only valid once IndexedMemoryArchiveBuilder::Dispose() has been called.
		/// </summary>
		public Stream OutputStream
		{
			get
			{
				return _outputStream;
			}
		}

		#endregion
	}
}
