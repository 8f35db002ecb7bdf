namespace Garvelin.ThunderCloud.Storage.StorageResolver.StorageHandlers
{
	/// <summary>
	/// Information about a file that is read/written to disk alongside a file that we are concerned about protecting against corruption/missing.
	/// </summary>
	public class FileManifest
	{
		public long SizeBytes { get; set; }
		public string Md5Hash { get; set; }
	}
}
