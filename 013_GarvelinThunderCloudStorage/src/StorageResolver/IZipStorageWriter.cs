/*
 * Contract for writing zip bytes out into a directory, either just the first entry or every entry,
 * and for naming the first entry.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
namespace Garvelin.ThunderCloud.Storage.StorageResolver
{
    public interface IZipStorageWriter
    {
        Task<ZipWriterResult> WriteFirstZipEntryToFile(string directory, byte[] zippedBytes);

        Task<IEnumerable<ZipWriterResult>> WriteZipToFiles(string directory, byte[] zippedBytes);

        string GetFirstZipEntryFileName(byte[] zippedBytes);
    }
}
