/*
 * Contract that turns the file at a key, with its write time, into a byte array.
 */
using System;
using System.Threading.Tasks;
using Garvelin.ThunderCloud.DataAccess;
namespace Garvelin.ThunderCloud.Storage.StorageResolver
{
    public interface IZipStorageCompressor
    {
        Task<byte[]> FlatCompressFile(DateTime lastWriteTimeUtc, string fileKey);
    }
}
