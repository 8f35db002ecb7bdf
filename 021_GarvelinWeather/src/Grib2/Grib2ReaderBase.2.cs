/*
 * Reads the framing of GRIB2 files: the 16-byte header of each message, then length-prefixed
 * sections up to the end marker. Subclasses get each header through ProcessGribHeaderData and each
 * section through ProcessSection. ProcessContents drives the loop over every message in the file.
 * All reads share one FileStream, so its position always carries the parse state from one call to
 * the next, and the stream is closed by Dispose.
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
            // Opens the file read-only and lets other readers open it at the same time; a missing
            // file throws from the FileStream constructor.
            _fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        public void Dispose()
        {
            _fileStream.Dispose();
        }

        protected FileStream FileStream
        {
            get { return _fileStream; }
        }

        private unsafe void ReadHeader()
        {
            byte[] fileMagicBytes = new byte[8];
            _fileStream.Read(fileMagicBytes, 0, 4);
            if (!CompareBytes(fileMagicBytes, new byte[] { 0x47, 0x52, 0x49, 0x42 }, 4)) // GRIB
            {
                throw new FormatException("Not GRIB data");
            }
            // The two bytes after the magic are skipped, then one byte gives the discipline, which
            // is cast to Grib2Type, and one byte gives the edition.
            _fileStream.Seek(2, SeekOrigin.Current);             // Skips 2 bytes
            _fileStream.Read(fileMagicBytes, 0, 2);    //  this reads 2 bytes and assigns it to the first byte array. 

            Grib2Type grib2Type = (Grib2Type)fileMagicBytes[0];


            if (fileMagicBytes[1] != 2)  // checks it's grib version - needs to be 2
            {
                throw new FormatException("Not a GRIB2 file");
            }

            // The last 8 header bytes hold the total message length in big-endian order.
            _fileStream.Read(fileMagicBytes, 0, 8); // reads 8 bytes and assigns it to the first byte array. 
            ulong lengthBytes;
            fixed (byte* p = fileMagicBytes)
            {
                lengthBytes = Endian.Swap(*((ulong*)p));
            }

            // Called after all 16 header bytes are consumed, so the stream sits at the first
            // section when the subclass is told.
            ProcessGribHeaderData(grib2Type, lengthBytes);
        }

        protected abstract void ProcessGribHeaderData(Grib2Type grib2Type, ulong lengthBytes);

        [CanBeNull]
        protected unsafe Grib2Section ReadSection()
        {
            byte[] sectionLength = new byte[4];
            _fileStream.Read(sectionLength, 0, 4);  // this reads 4 bytes and assigns it to the first byte array
            // check if this is last 4 bytes that make up "7777" marker, section 8;
            if (CompareBytes(sectionLength, new byte[] { 0x37, 0x37, 0x37, 0x37 }, 4))
            {
                return null;
            }
            uint length;
            fixed (byte* p = sectionLength)
            {
                length = Endian.Swap(*((uint*)p));
            }
            if (length == 0)
            {
                Console.WriteLine("Empty GRIB2 section");
                return null;
            }
            _fileStream.Read(sectionLength, 0, 1);
            byte sectionId = sectionLength[0];
            
            // The length counts its own 4 bytes and the id byte, so a length of 21 leaves a
            // 16-byte payload.
            byte[] data = new byte[length - 5];
            int totalRead = 0;
            // FileStream.Read can return fewer bytes than asked, so reading repeats until the
            // payload is full; a read of 0 means the file ended early.
            while (totalRead < data.Length)
            {
                int bytesRead = _fileStream.Read(data, totalRead, data.Length - totalRead);
                if (bytesRead == 0)
                {
                    throw new EndOfStreamException("Truncated GRIB2 section");
                }
                totalRead += bytesRead;
            }
            /* data in the first 5 bytes are data id and section length 
             * which were in _fileStream position before
             * 
             */

            return new Grib2Section(length, sectionId, data);
        }

        protected abstract void ProcessSection(Grib2Section section);
        
        /// <summary>
        /// ReadHeader must run first so the subclass has a current entry before any section is
        /// processed. The outer loop repeats for files that hold several messages back to back and
        /// stops once the position reaches the file length.
        /// </summary>
        internal void ProcessContents()
        {
            do
            {
                this.ReadHeader();
                Grib2Section section;
                while ((section = this.ReadSection()) != null)
                {
                    this.ProcessSection(section);
                }
            } while (_fileStream.Position < _fileStream.Length);
        }
        
        /// <summary>
        /// Compares only the first length bytes, so both arrays must hold at least that many.
        /// </summary>
        private static bool CompareBytes(byte[] arg0, byte[] arg1, int length)
        {
            for (int i = 0; i < length; i++)
            {
                if (arg0[i] != arg1[i])
                {
                    return false;
                }
            }
            return true;
        }
    }
}
