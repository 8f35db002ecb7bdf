using System;
using System.Threading.Tasks;
using Garvelin.IO;

namespace Garvelin.Components.ThunderCloud.Client
{
    /// <summary>
    /// Unpacks a downloaded feed archive into the target folder with GarvelinZipper, on a worker
    /// thread. Progress is reported as 0 when unpacking starts and 100 when it has finished.
    /// </summary>
    public class ResFileHandlerWrapper : IThunderCloudResFileHandler
    {
        public Task<string> ExtractZipToPath(string zipPath, string targetPath, Action<string, int> progressCallback = null)
        {
            return Task.Run(() =>
            {
                progressCallback?.Invoke(zipPath, 0);

                GarvelinZipper.Inflate(zipPath, targetPath);

                progressCallback?.Invoke(zipPath, 100);

                return targetPath;
            });
        }
    }
}
