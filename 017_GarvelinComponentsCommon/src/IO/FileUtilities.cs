/*
 * Deletes or renames a file through a Polly policy that retries only on IOException, waiting a
 * constant delay between attempts and running each blocking file call on the thread pool.
 */
using Polly;
using Polly.Contrib.WaitAndRetry;
using System;
using System.IO;
using System.Threading.Tasks;

namespace Garvelin.Components.Common.IO
{
    public class FileUtilities
    {
        public static async Task DeleteFileWithRetries(
            string filePath,
            int maxRetries = 10,
            int delayMilliseconds = 500,
            Action<Exception, TimeSpan> onRetry = null)
        {
            // ConstantBackoff yields maxRetries waits of delayMilliseconds each, so the defaults
            // allow 11 attempts over about five seconds of waiting. After the last failure, the
            // IOException propagates.
            var jitterer = Backoff.ConstantBackoff(TimeSpan.FromMilliseconds(delayMilliseconds), maxRetries, fastFirst: false);
            var policy = onRetry == null ?
                Policy.Handle<IOException>().WaitAndRetryAsync(jitterer) :
                Policy.Handle<IOException>().WaitAndRetryAsync(jitterer, onRetry);

            await policy.ExecuteAsync(() => Task.Run(() => File.Delete(filePath)));
        }

        public static async Task RenameFileWithRetriesAsync(
            string currentFilePath,
            string newFilePath,
            int maxRetries = 10,
            int delayMilliseconds = 500)
        {
            // Checked before the policy because FileNotFoundException derives from IOException and
            // would otherwise be retried.
            if (!File.Exists(currentFilePath))
            {
                throw new FileNotFoundException("The file to be renamed does not exist.", currentFilePath);
            }

            var jitterer = Backoff.ConstantBackoff(TimeSpan.FromMilliseconds(delayMilliseconds), maxRetries, fastFirst: false);

            await
                Policy
                    .Handle<IOException>()
                    .WaitAndRetryAsync(jitterer)
                    .ExecuteAsync(() => Task.Run(() => File.Move(currentFilePath, newFilePath)));
        }
    }
}
