/*
 * Reads a GRIB2 file one message at a time and hands what it finds to a subclass. ProcessContents
 * loops over messages. ReadHeader checks the 16-byte indicator and reports the discipline byte and
 * total length through ProcessGribHeaderData. ReadSection is then called repeatedly, passing each
 * section to ProcessSection, until the end marker yields null. The stream opened in the
 * constructor lives until Dispose.
 */
using System;
using System.IO;
using Garvelin.Components.Common;

namespace Garvelin.Weather.Grib2
{
    public abstract class Grib2ReaderBase : IDisposable
    {
        private readonly FileStream _fileStream;

        public Grib2ReaderBase(string path)
        {
            // Opened read-only, while still letting other readers open the file.
            _fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        public void Dispose()
        {
            _fileStream.Dispose();
        }

        //Read all 16 bytes of the header and check validity
        private unsafe void ReadHeader()
        {
            var buffer = new byte[8];
            //Begin of product - Search for "GRIB"
            if (_fileStream.Read(buffer, 0, 4) != 4)
            {
                throw new IOException("Unexpected end of stream");
            }
            if (!CompareBytes(buffer, new byte[] { 71, 82, 73, 66 }, 4))
            {
                throw new FormatException("Not GRIB data");
            }
            //Ignore 2 empty bytes after "GRIB"
            _fileStream.Seek(2, SeekOrigin.Current);
            if (_fileStream.Read(buffer, 0, 2) != 2)
            {
                throw new IOException("Unexpected end of stream2");
            }
            // Of these two bytes, the first is the discipline, passed on as the Grib2Type, and the
            // second is the edition.
            var grib2Type = (Grib2Type) buffer[0];
            //The GRIB version number needs to be 2

            if (buffer[1] != 2)
            {
                throw new FormatException("Not a GRIB2 file");
            }

            if (_fileStream.Read(buffer, 0, 8) != 8)
            {
                throw new IOException("Unexpected end of stream");
            }

            ulong headerLength;
            fixed (byte* source = buffer)
            {
                var lengthPointer = source;

                // The last eight header bytes hold the whole message length, big-endian.
                headerLength = Endian.Swap(*(ulong*) lengthPointer);
            }

            ProcessGribHeaderData(grib2Type, headerLength);
        }

        /// <summary>
        /// Returns null at the end marker or at a zero length, either of which ends the current
        /// message in ProcessContents.
        /// </summary>
        [CanBeNull]
        protected unsafe Grib2Section ReadSection()
        {
            byte[] bytes = new byte[4];
            //Get length in bytes of this section
            if (_fileStream.Read(bytes, 0, 4) != 4)
            {
                throw new IOException("Unexpected end of stream");
            }
            //Check if the section has values "7777" - End section
            if (CompareBytes(bytes, new byte[] { 55, 55, 55, 55 }, 4))
            {
                return null;
            }

            uint sectionLength;
            fixed (byte* source = bytes)
            {
                sectionLength = Endian.Swap(*(uint*) source);
            }
            if (sectionLength == 0)
            {
                System.Console.WriteLine("Empty GRIB2 section");
                return null;
            }
            //A section holds at least its length and its number
            if (sectionLength < 5)
            {
                throw new FormatException("Invalid GRIB2 section length: " + sectionLength);
            }
            // The length includes its own four bytes already read, so only sectionLength - 4 must
            // still fit in the file; sectionLength is at least 5 here, so the unsigned subtraction
            // cannot wrap.
            if (sectionLength - 4 > _fileStream.Length - _fileStream.Position)
            {
                throw new IOException("Unexpected end of stream");
            }
            //Get Section number
            if (_fileStream.Read(bytes, 0, 1) != 1)
            {
                throw new IOException("Unexpected end of stream");
            }
            //Get section data  
            var sectionData = new byte[sectionLength - 5];
            // The body leaves out the four length bytes and the number byte; for example, a
            // section of length 21 gives a 16-byte body.
            if (_fileStream.Read(sectionData, 0, sectionData.Length) != sectionData.Length)
            {
                throw new IOException("Unexpected end of stream");
            }
            return new Grib2Section(sectionLength, bytes[0], sectionData);
        }

        internal void ProcessContents()
        {
            //handle multiple gribs in the same file
            do
            {
                // Bytes left after a message's end marker are read as another header, so trailing
                // data that is not a GRIB2 header throws.
                ReadHeader();
                Grib2Section section;
                while ((section = ReadSection()) != null)
                {
                    ProcessSection(section);
                }
                //End of product - string "7777" is validated in ReadSection
            } while (_fileStream.Position < _fileStream.Length);
        }

        /// <summary>
        /// Compares only the first length bytes; both arrays must be at least that long.
        /// </summary>
        private static bool CompareBytes(byte[] arg0, byte[] arg1, int length)
        {
            for (int i = 0; i < length; i++)
            {
                if (arg0[i] != arg1[i])
                    return false;
            }
            return true;
        }

        protected FileStream FileStream
        {
            get { return _fileStream; }
        }

        protected abstract void ProcessGribHeaderData(Grib2Type grib2Type, ulong lengthBytes);
        protected abstract void ProcessSection(Grib2Section section);
    }
}
