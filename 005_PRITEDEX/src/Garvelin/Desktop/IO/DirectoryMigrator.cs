using System.IO;

namespace Garvelin.Desktop.IO
{
	/// <summary>
	/// Moves the contents of an old data directory into its new place.
	/// </summary>
	public static class DirectoryMigrator
	{
		/// <summary>
		/// Moves every file and folder under source into destination, keeping the folder layout. A
		/// file that already exists at the destination is kept and the old copy is left where it
		/// is; source is removed once it is empty. Nothing happens when source does not exist.
		/// </summary>
		public static void Migrate(string source, string destination)
		{
			if (!Directory.Exists(source))
				return;

			Directory.CreateDirectory(destination);

			foreach (var file in Directory.GetFiles(source))
			{
				var target = Path.Combine(destination, Path.GetFileName(file));
				if (!File.Exists(target))
					File.Move(file, target);
			}

			foreach (var directory in Directory.GetDirectories(source))
			{
				Migrate(directory, Path.Combine(destination, Path.GetFileName(directory)));
			}

			if (Directory.GetFileSystemEntries(source).Length == 0)
				Directory.Delete(source);
		}
	}
}
