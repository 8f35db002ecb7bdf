using System;
using System.Linq;
using System.Threading.Tasks;
using ICSharpCode.SharpZipLib.Zip;

namespace Garvelin.Components.ThunderCloud.Client
{
    /// <summary>
    /// Unpacks a downloaded feed archive into the target folder on a worker thread, creating the
    /// archive's folders. Progress is 0 at the start, then the share of files unpacked so far, with
    /// the name of the file just written.
    /// </summary>
    public class ResFileHandlerWrapper : IThunderCloudResFileHandler
    {
        public Task<string> ExtractZipToPath(string zipPath, string targetPath, Action<string, int> progressCallback = null)
        {
            return Task.Run(() =>
            {
                int fileCount;
                using (var zipFile = new ZipFile(zipPath))
                {
                    fileCount = zipFile.Cast<ZipEntry>().Count(entry => entry.IsFile);
                }

                var filesDone = 0;
                var events = new FastZipEvents
                {
                    CompletedFile = (sender, e) =>
                    {
                        filesDone++;
                        progressCallback?.Invoke(e.Name, filesDone * 100 / fileCount);
                    }
                };

                progressCallback?.Invoke(zipPath, 0);

                new FastZip(events).ExtractZip(zipPath, targetPath, null);

                return targetPath;
            });
        }
    }
}
