using System.IO;
using System.Reflection;

namespace Foundation
{
	/// <summary>
	/// A mimic of iOS NSBundle
	/// </summary>
	public class NSBundle
	{
		/// <summary>
		/// A single shared instance is created when the type is first used, so every caller gets
		/// the same bundle.
		/// </summary>
		private static NSBundle _mainBundle = new NSBundle();
		public static NSBundle MainBundle
		{
			get { return _mainBundle; }
		}

		/// <summary>
		/// Works out what audio file should be played when ofType == "caf"
		/// Mobile supports the `.caf` binary format
		/// </summary>
		/// <param name="name"></param>
		/// <param name="ofType"></param>
		/// <returns></returns>
		public string PathForResource(string name, string ofType)
		{
			// To avoid possible naming conflicts if shared files have '.caf'
			// Only override the file pathway is '.caf' if '.caf' is supplied
			if (ofType == "caf")
			{
				// On desktop a request for a ".caf" file resolves to the ".wav" file of the same
				// name, so both must exist under matching names.
				ofType = "wav";
			}

			// Only a relative file name is returned. It is not combined with ResourcePath.
			return $"{name}.{ofType}";
		}

		public string ResourcePath
		{
			get
			{
				// This is the folder of the assembly that holds this class, which need not be the
				// entry executable.
				var executableLocation = Assembly.GetExecutingAssembly().Location;
				var file = new FileInfo(executableLocation); return file.DirectoryName;
			}
		}
	}
}
