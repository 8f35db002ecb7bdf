/*
 * Computes MD5 checksums of a stream, a file or a byte array and renders them as lowercase hex.
 * The stream and path overloads read everything into memory and pass the bytes to the byte-array
 * overload.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Garvelin.ThunderCloud.Storage.Utilities;

public static class HashHelper
{
    public static string GetMD5Hash(Stream contentStream)
    {            
        // The buffer is sized from Length, so the stream must support seeking.
        byte[] fileBytes = new byte[contentStream.Length];
        contentStream.Read(fileBytes, 0, fileBytes.Length);
        return GetMD5Hash(fileBytes);
    }
    
    public static string GetMD5Hash(string filePath)
    {
        string fileChecksum;
        byte[] fileBytes;
        if (File.Exists(filePath))
        {
            using (FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                fileBytes = new byte[fileStream.Length];
                fileStream.Read(fileBytes, 0, fileBytes.Length);
                fileChecksum = GetMD5Hash(fileBytes);
            }
        }
        else
        {
            // A missing file yields an empty string rather than an exception.
            return string.Empty;
        }
        return fileChecksum;
    }

    public static string GetMD5Hash(byte[] fileBytes)
    {
        using MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();

        byte[] hash = md5.ComputeHash(fileBytes);
        return HashToString(hash);
    }

    private static string HashToString(byte[] hash)
    {
        StringBuilder stringBuilder = new StringBuilder(hash.Length);

        foreach (var b in hash)
        {
            // Each byte becomes two lowercase hex digits, so the 16-byte MD5 hash gives a
            // 32-character string.
            stringBuilder.AppendFormat("{0:x2}", b);
        }

        return stringBuilder.ToString();
    }
}
