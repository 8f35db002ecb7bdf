using Force.Crc32;
using Garvelin.Common.Helpers;

namespace Garvelin.Security
{
    /// <summary>
    /// The CRC-32 checksum EncryptionManager puts in front of encrypted data and checks on
    /// decryption.
    /// </summary>
    internal class Crc32 : Crc32Algorithm
    {
        public byte[] ComputeHash(ArrayView data)
        {
            return data.PerformByteOperation(ComputeHash);
        }
    }
}
