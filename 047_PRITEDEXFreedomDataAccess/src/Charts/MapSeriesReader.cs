/*
 * Finds installed chart series from a static, growable list of chart root directories that starts
 * with the configured charts directory. Each immediate subdirectory of a root counts as an
 * installed chart unless its path ends in approachplates. AllMapSeries deserialises the Info.xml
 * found in each of these chart folders.
 */
using System;
using System.Collections.Generic;
using Garvelin.Common;
using Garvelin.Components.Common;
using Garvelin.Components.Common.Extensions;
using Garvelin.IO.Serialisation;
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Settings;

namespace PRITEDEX.Freedom.DataAccess.Charts
{
	/// <summary>
	/// <see cref="MapSeriesReader"/> deals with reading information about all available map series
	/// </summary>
	public class MapSeriesReader
	{
		#region Static methods

		/// <summary>
		/// Static and shared by every caller; AddChartDirectory appends to it, and later
		/// enumerations include the added root.
		/// </summary>
		private static readonly List<string> s_chartDirectoryPaths = new List<string>{SystemSettings.Current.ChartsDirectory};

		public static IList<MapInfo> AllMapSeries
		{
			get
			{
				var paths = InstalledChartPaths;
				List<MapInfo> allCharts = new List<MapInfo>(paths.Count);
				foreach (var path in paths)
				{
					var chartInfoPath = System.IO.Path.Combine(path, "Info.xml");
					// Folders without Info.xml are skipped, and a file that fails to deserialise
					// is logged and skipped, so one bad chart does not stop the rest.
					if (System.IO.File.Exists(chartInfoPath))
					{
						try
						{
							var series = XmlSerialisationSupport.DeserialiseFromFile<MapInfo>(chartInfoPath, true);
							allCharts.Add(series);
						}
						catch (Exception e)
						{
							Logging.Instance.LogError("Exception:", e);
						}
					}
				}
				return allCharts;
			}
		}

		public static IList<string> ChartDirectories { get { return s_chartDirectoryPaths; } }

		public static IList<string> InstalledChartPaths
		{
			get
			{
				var allCharts = new List<string>();
				foreach (var chartPath in s_chartDirectoryPaths)
				{
					allCharts.AddRange(GetChartPaths(chartPath));
				}
				return allCharts;
			}
		}

		private static List<string> GetChartPaths(string chartDirectoryPath)
		{
			// GetDirectories returns full paths, so the suffix test applies to the folder name at
			// the end of each path.
			return System.IO.Directory.GetDirectories(chartDirectoryPath).FindAll(x => !x.EndsWith("approachplates"));
		}

		public static void AddChartDirectory(string chartDirectoryPath)
		{
			s_chartDirectoryPaths.Add(chartDirectoryPath);
		}

		#endregion
	}
}
