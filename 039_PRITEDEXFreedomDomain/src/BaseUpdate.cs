/*
 * Helpers for subclasses: WriteOut stores a byte block as the next numbered file in a folder,
 * DecryptData reads a whole file through a Rijndael decryptor keyed from a registration code, and
 * GetNextValue cuts one delimited value out of a byte array. The methods share no state, so they
 * can be called in any order.
 */
using System;
using System.Text;
using System.IO;
using System.Security.Cryptography;

namespace PRITEDEX.Freedom.Domain
{
    public abstract class BaseUpdate 
    {
        /// <summary>
        /// The file argument names a folder, which is created if absent. The new name is the
        /// existing file count plus one, padded to three digits: 0 files give 001, 9 give 010 and
        /// 99 give 100. Append mode means a name that already exists is extended rather than
        /// replaced.
        /// </summary>
        protected void WriteOut(string file, byte[] data)
        {
            if (!Directory.Exists(file))
            {
                Directory.CreateDirectory(file);
            }


            int filenumber = Directory.GetFiles(file).Length + 1;
            string filename;

            if (filenumber < 10)
            {
                filename = "00" + filenumber;
            }
            else if (filenumber < 100)
            {
                filename = "0" + filenumber;
            }
            else
            {
                filename = filenumber.ToString();
            }

            using (FileStream writeStream = File.Open(Path.Combine(file, filename), FileMode.Append, FileAccess.Write, FileShare.None))
            {
                writeStream.Write(data, 0, data.Length);
            }

        }

        protected byte[] DecryptData(string file, string regCode, byte[] iv)
        {
            byte[] result = null;

            using (FileStream fs = File.Open(file, FileMode.Open, FileAccess.Read))
            {
                Rijndael myRijndael = Rijndael.Create();
                // The key is the ASCII bytes of regCode, so its length must be a key size Rijndael
                // accepts, such as 16, 24 or 32 characters. The iv must match the block size, and
                // the other cipher settings are the defaults.
                using (CryptoStream cs = new CryptoStream(fs,
                        myRijndael.CreateDecryptor(UTF8Encoding.ASCII.GetBytes(regCode), iv),
                        CryptoStreamMode.Read))
                {
                    // Read until the stream ends, since one Read call may return fewer bytes than asked.
                    byte[] buffer = new byte[4096];
                    int read;
                    using (MemoryStream ms = new MemoryStream())
                    {
                        while ((read = cs.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            ms.Write(buffer, 0, read);
                        }
                        result = ms.ToArray();
                    }
                    return result;
                }
            }

        }

        protected byte[] GetNextValue(int startPosition, byte[] byteArray)
        {
            int position = startPosition;

            // Find the end of this value (denoted by 253, 254)
            while (!(byteArray[position] == 253
                     && byteArray[position + 1] == 254))
            {
                position++;
            }

            // Now we know the size of this value, take a copy of it...
            byte[] returnValue = new byte[position - startPosition];
            Buffer.BlockCopy(byteArray, startPosition, returnValue, 0, position - startPosition);

            return returnValue;
        }

    }

}
