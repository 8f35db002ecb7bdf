using System;
namespace Garvelin.Components.ThunderCloud.Client
{
	/// <summary>
	/// Represents methods to download and extract ResFiles.
	/// </summary>
	public interface IThunderCloudResFileManager
	{
		/// <summary>
		/// Occurs when the extraction of a resfile for a download has begun.
		/// </summary>
		event EventHandler<DownloadProgressEventArgs> ExtractionBegan;

		/// <summary>
		/// Occurs when the extraction of a resfile for a download is in progress.
		/// </summary>
		event EventHandler<DownloadProgressEventArgs> ExtractionProgressed;

		/// <summary>
		/// Occurs when the extraction of a resfile for a download is complete.
		/// </summary>
		event EventHandler<DownloadProgressEventArgs> ExtractionCompleted;

		/// <summary>
		/// Occurs when the extraction of a resfile for a download has failed.
		/// </summary>
		event EventHandler<DownloadProgressEventArgs> ExtractionFailed;

		/// <summary>
		/// Occurs when the installation of a chart feed download is complete.
		/// </summary>
		event EventHandler<ChartInstallationEventArgs> ChartInstallationCompleted;

		/// <summary>
		/// Gets the number of files that have not yet finished extracting from download.
		/// </summary>
		int NumberOfFilesExtracting { get; }

	}
}
