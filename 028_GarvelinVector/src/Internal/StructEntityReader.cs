/*
 * Reads and writes fixed-size struct entities by copying their raw bytes, with ValueTypeHelper and
 * the stream extensions doing the conversion. Because every record is exactly StructSize bytes,
 * skipping is one seek and bulk reads can count the remaining records from the stream's length and
 * position.
 */
using System.IO;
using PRITEDEX.Freedom.Domain;
using Garvelin.Components.Common;
using Garvelin.IO;
using Garvelin.Vector.Domain;

namespace Garvelin.Vector.Internal
{
	public class StructEntityReader<T>:VectorEntityReader<T>
		where T:struct, IVectorDefinition
	{
		/// <summary>
		/// Byte size of one T record, computed once per closed generic type and shared by
		/// SkipEntity and ReadEntities.
		/// </summary>
		private static readonly int StructSize = ValueTypeHelper.GetSize<T>();
		[NotNull]
		private readonly EnumWrapper _styleMappings;

		public StructEntityReader(EnumWrapper styleMappings)
		{
			_styleMappings = styleMappings;
		}

		protected override T ReadEntity(byte[] inputStream)
		{
			return ValueTypeHelper.BufferToStruct<T>(inputStream, 0);
		}

		protected override byte[] WriteEntity(T entity)
		{
			return ValueTypeHelper.StructToBuffer(entity);
		}

		public override EnumWrapper GetStyleMappings()
		{
			return _styleMappings;
		}

		public override T ReadEntity(Stream inputStream)
		{
			return inputStream.ReadStructFromStream<T>();
		}

		public override void SkipEntity(Stream inputStream)
		{
			inputStream.Seek(StructSize, SeekOrigin.Current);
		}

		public override void WriteEntity(Stream outputStream, T entity)
		{
			outputStream.WriteBytes(WriteEntity(entity));
		}

		public override T[] ReadEntities(Stream inputStream, int maxToRead)
		{
			// Counts whole records left after the current position; integer division drops a
			// partial tail, so 100 bytes left with a 24-byte struct gives 4, and a request for 10
			// reads only 4.
			int numToRead = (int)((inputStream.Length - inputStream.Position) / StructSize);
			if (numToRead < maxToRead)
				maxToRead = numToRead;

			return inputStream.ReadStructsFromStream<T>(maxToRead);
		}
	}
}
