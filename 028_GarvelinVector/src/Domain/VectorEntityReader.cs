/*
 * Base for serializers of one vector entity type. Each entity is stored as an int byte count
 * followed by that many bytes. Subclasses supply only the conversion between an entity and its
 * bytes; these methods add and read the prefix, skip records, and read several in a row. The
 * helpers write and read strings with a 2-byte length prefix.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using PRITEDEX.Freedom.Domain;
using Garvelin.IO;

// ReSharper disable once CheckNamespace
namespace Garvelin.Vector.Domain
{
    public abstract class VectorEntityReader<T> where T : IVectorDefinition
    {
        #region Method: ReadEntity

        public virtual T ReadEntity(Stream inputStream)
        {
            var length = inputStream.ReadInt();
            return ReadEntity(inputStream.ReadBytes(length));
        }

        public virtual void SkipEntity(Stream inputStream)
        {
            // Moves past the body using the prefix without decoding it; the list classes index
            // existing records this way.
            var length = inputStream.ReadInt();
            inputStream.Seek(length, SeekOrigin.Current);
        }

        public virtual void SkipEntities(Stream inputStream, int count)
        {
            // Stops early at the end of the stream, so count may exceed the records left.
            for (var i = 0; i < count && inputStream.Position < inputStream.Length; i++) 
                SkipEntity(inputStream);
        }

        /// <summary>
        /// Reads exactly maxToRead records with no end-of-stream check, so the stream must hold
        /// that many.
        /// </summary>
        public virtual T[] ReadEntities(Stream inputStream, int maxToRead)
        {
            var entities = new T[maxToRead];
            for (var i = 0; i < maxToRead; i++)
                entities[i] = ReadEntity(inputStream);
            return entities;
        }

        public virtual void ReadEntities(Stream inputStream, int maxToRead, T[] entities)
        {
            for (var i = 0; i < maxToRead; i++)
                entities[i] = ReadEntity(inputStream);
        }

        protected abstract T ReadEntity(byte[] inputStream);

        #endregion

        #region Method: WriteEntity
    
        public virtual void WriteEntity(Stream outputStream, T entity)
        {
            var data = WriteEntity(entity);
            outputStream.WriteInt(data.Length);
            outputStream.WriteBytes(data);
        }

        protected abstract byte[] WriteEntity(T entity);
    
        #endregion


        #region Method: Helpers

        protected void WriteLongString(List<byte> bytes, string toBeWritten)
        {
            // A null string is written as an empty one, so its length prefix is still there to read.
            if (toBeWritten == null) toBeWritten = string.Empty;
            // A character cap comes first; the loop below then enforces the byte cap, since one
            // character can take up to 3 UTF-8 bytes.
            if (toBeWritten.Length > ushort.MaxValue) toBeWritten = toBeWritten.Substring(0, ushort.MaxValue);

            var stringBytes = _encoding.GetBytes(toBeWritten);
            while (stringBytes.Length > ushort.MaxValue)
            {
                // Each pass drops a rounded-up third of the excess in characters: 10 bytes too
                // many drops 4 characters before re-encoding and checking again. Stepping back
                // past a high surrogate keeps a surrogate pair from being split.
                var cut = toBeWritten.Length - (stringBytes.Length - ushort.MaxValue + 2) / 3;
                if (cut > 0 && char.IsHighSurrogate(toBeWritten[cut - 1])) cut--;
                toBeWritten = toBeWritten.Substring(0, cut);
                stringBytes = _encoding.GetBytes(toBeWritten);
            }
            var length      = (ushort)stringBytes.Length;
            // The length is written low byte first.
            bytes.Add((byte)(length & 0xFF));
            bytes.Add((byte)(length >> 8 & 0xFF));
            bytes.AddRange(stringBytes);
        }

        /// <summary>
        /// Reads a string, prefixed by an unsigned short length.
        /// NOTE: This method recognises unicode characters.
        /// </summary>
        protected string ReadLongString(ref int pointer, byte[] inputStream)
        {
            // BitConverter reads in the machine's byte order, which matches the low-byte-first
            // writer on little-endian systems. This increment and the next line together advance
            // the pointer past the 2-byte prefix.
            var length            = BitConverter.ToUInt16(inputStream, pointer++);
            pointer               = pointer + 1;
            // Decodes length bytes after the prefix; pointer then sits just past the string, ready
            // for the next field.
            var ret = _encoding.GetString(inputStream, pointer, length);
            pointer               = pointer + length;
            return ret;
        }

        private readonly static Encoding _encoding = Encoding.UTF8;

        #endregion

        public abstract EnumWrapper GetStyleMappings();
    }
}
