/*
 * Declares asynchronous zip extraction to a target path, with optional progress reporting.
 */
using System;
using System.Threading.Tasks;

namespace Garvelin.Components.ThunderCloud.Client
{
	public interface IThunderCloudResFileHandler
	{

		Task<string> ExtractZipToPath(string zipPath, string targetPath, Action<string, int> progressCallback = null);
	}
}
