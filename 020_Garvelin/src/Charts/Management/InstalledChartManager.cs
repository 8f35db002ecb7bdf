/*
 * Tracks the chart folders installed under one charts directory, reads each folder name as a chart
 * name plus an edition number, and deletes folders singly, by name and edition, or as outdated
 * editions. The folder list is read once in the constructor, and every listing property and
 * deletion search works from that captured array, so folders added or deleted later are not seen
 * until a new instance is made. DeleteOldVersionsOfCharts groups folders through
 * ChartNamesAndEditions and removes them through DeleteChart(name, edition), and both depend on
 * GetChartNameAndEdition to recognise names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

using PRITEDEX.Freedom.DataAccess.ApproachPlates;
using PRITEDEX.Freedom.Service;
using PRITEDEX.Freedom.Settings;

using Garvelin.Common;
using Garvelin.Components.Common;
using Garvelin.Components.Common.Extensions;
using Garvelin.Core;

namespace Garvelin.Charts.Management
{
    public class InstalledChartManager
    {
        private readonly string _chartsDirectoryPath;
        private readonly string[] _chartPaths;

        public InstalledChartManager() : this(SystemSettings.Current.ChartsDirectory)
        {
        }

        public InstalledChartManager(string chartsDirectoryPath)
        {
            _chartsDirectoryPath = chartsDirectoryPath;

            if (!Directory.Exists(_chartsDirectoryPath))
            {
                Directory.CreateDirectory(_chartsDirectoryPath);
            }

            // Only immediate subdirectories are listed, as full paths, and they are sorted as
            // strings, so "X-Ed10" comes before "X-Ed9"; edition order is not numeric here.
            _chartPaths = Directory.GetDirectories(_chartsDirectoryPath).OrderBy(x => x).ToArray();
        }

        public string[] ChartPaths
        {
            get { return _chartPaths; }
        }

        public string[] ChartNames
        {
            get { return _chartPaths.Select(x => Path.GetFileName(x)).ToArray(); }
        }

        [NotNull]
        public IDictionary<string, IList<int>> ChartNamesAndEditions
        {
            get
            {
                var chartNames = ChartNames;

                // Names with no recognisable edition are skipped, and each key collects every
                // edition found for it in folder-sort order.
                var results = new Dictionary<string, IList<int>>(chartNames.Length/2);

                for (int i = 0; i < chartNames.Length; i++)
                {
					var nameAndEdition = GetChartNameAndEdition(chartNames[i]);
                    if (nameAndEdition != null)
                    {
                        if (!results.ContainsKey(nameAndEdition.Item1))
                        {
                            results.Add(nameAndEdition.Item1, new List<int>(1));
                        }

                        results[nameAndEdition.Item1].Add(nameAndEdition.Item2);
                    }
                }

                return results;
            }
        }

		[CanBeNull]
		public static Tuple<string, int> GetChartNameAndEdition([NotNull] string filename)
		{
		    // Group 1 takes everything before the last hyphen, and the lazy \w+? must consume at
		    // least one character, so "UK-Ed12" gives ("UK", 12) while "UK-123" gives ("UK", 23).
		    // A digit run too large for int makes int.Parse throw.
		    var match = Regex.Match(filename, @"(.+)\-\w+?(\d+)\Z");

		    if (match.Success)
		    {
				var name = match.Groups[1].Value;

				int edition = int.Parse(match.Groups[2].Value);

				return new Tuple<string, int>(name, edition);
		    }

            // The case-insensitive prefix and suffix cannot overlap, so a name that passes has at
            // least 21 characters and the four characters after the prefix always exist; four
            // digits such as 1234 become the edition under a fixed name, and anything non-numeric
            // gives null.
            if (filename.ToLower().StartsWith("pooleys") &&
		        filename.ToLower().EndsWith("approachplates"))
		    {
				string name = "Pooleys";
				int edition = -1;
                
				if (Int32.TryParse(filename.Substring(7,4),out edition))
				{
					return new Tuple<string, int>(name,edition);
				}
				else
				{
					return null;
				}
		    }

            return null;
		}

	    /// <summary>
	    /// Runs only in the Vector product outside development mode. Any folder whose name starts
	    /// with "OBBETIX-VECTOR-", in any case, is removed.
	    /// </summary>
	    internal void DeleteObbetixVectorCharts()
	    {
	        if (SettingsManager.Product == Product.Vector
	            && !SettingsManager.DevelopmentMode)
	        {
	            var charts = ChartNames;

	            foreach (var chart in charts)
	            {
	                if (chart.ToUpper().StartsWith("OBBETIX-VECTOR-"))
	                {
	                    DeleteChart(chart);
	                }
	            }
	        }
	    }

	    public IList<string> ApproachPlatePaths
        {
            get
            {
                var approachPlatePaths = new List<string>();

                foreach (var chartPath in _chartPaths)
                {
                    if (chartPath.ToLower().EndsWith(ApproachPlateService.ApproachPlateDirectoryExtension.ToLower()))
                    {
                        approachPlatePaths.Add(chartPath);
                    }
                }

                return approachPlatePaths;
            }
        }

		public bool IsApproachPlateInstalled(string filename)
		{
			try
			{
				// The archive path is built from the file name without its extension. Opening and
				// querying the archive is the test, and the returned plates are discarded; any
				// exception is logged and becomes false, so a missing archive and an unreadable
				// one give the same result.
				using (var platesReader = new ApproachPlateReader(ApproachPlateReader.GetApproachPlatesArchivePath(Path.GetFileNameWithoutExtension(filename))))
				{
					platesReader.GetApproachPlates(api => api.IcaoCode == "XZZZZX");
				}

				return true;
			}
			catch (Exception ex)
			{
				Logging.Instance.LogError("InstalledChartManager.IsApproachPlateInstalled()", ex);
			}

			return false;
		}

        public string[] ApproachPlateNames
        {
            get
            {
                var approachPlatePaths = ApproachPlatePaths;

                return approachPlatePaths.Select(x => Path.GetFileName(x)).ToArray();
            }
        }

        public void DeleteChart(string name)
        {
            try
            {
                // A missing folder is a no-op, and a failed recursive delete is logged and not
                // rethrown, so callers cannot tell whether the folder was removed.
                var chartDirectory = Path.Combine(_chartsDirectoryPath, name);
                if (Directory.Exists(chartDirectory))
                {
                    Directory.Delete(chartDirectory, true);
                }
            }
            catch (Exception ex)
            {
                Logging.Instance.LogError("InstalledChartManager.DeleteChart()", ex);
            }
        }

	public void DeleteChart(string name, int edition)
	{
            // The parsed name is compared case-sensitively, and only the first folder in sorted
            // order that matches both name and edition is deleted.
            var charts = ChartNames;

		for (int i = 0; i < charts.Length; i++)
		{
			var chart = charts[i];

	            var nameAndEdition = GetChartNameAndEdition(chart);

			if (nameAndEdition != null)
			{
				if (nameAndEdition.Item1 == name &&
					nameAndEdition.Item2 == edition)
				{
					// FOUND CHART - DELETE IT
					DeleteChart(chart);

					return;
				}
			}
		}
	}

        /// <summary>
        /// DELETES ALL THE OLD VERSIONS OF CHARTS THAT WILL BE/HAVE BEEN REPLACED BY THE NEW CHART
        /// </summary>
        /// <param name="newChartName">
        /// THE NEW/JUST INSTALLED/ABOUT TO BE INSTALLED TO REVIEW
        /// </param>
	public void DeleteOldVersionsOfCharts(string newChartName)
	{
		// Null when the new name has no recognisable edition, in which case every group is handled
		// as having no new chart.
		var newNameAndEdition = GetChartNameAndEdition(newChartName);

		foreach (var pair in ChartNamesAndEditions)
		{
			string name = pair.Key;

			bool foundNewestEdition = newNameAndEdition != null &&
				newNameAndEdition.Item1 == name;

			// More than one edition found of same chart!!!
			var editions = pair.Value as List<int>;
			// Groups with one edition are left alone. Example with editions 3, 5, 7: a new chart
			// of that name at edition 5 deletes 3 and 7, keeping 5 even though 7 is higher; a new
			// edition 9 deletes all three; no new chart of that name deletes 3 and 5.
			if (editions.Count > 1)
			{
				Logging.Instance.LogInformation("Found multiple editions of chart: " + name);

				// MAKE SURE INCREASING ORDER
				editions.Sort();

				// DELETE ALL EDITIONS OF CHART EXCEPT THE NEWEST
				for (int i = 0; i < editions.Count; i++)
				{
					int edition = editions[i];

						bool isNewest = foundNewestEdition &&
							edition == newNameAndEdition.Item2;

					if (!isNewest)
					{
						// NO NEW CHART OF THIS NAME - KEEP THE LATEST EDITION
						if (!foundNewestEdition && i == editions.Count - 1)
						{
							break;
						}

						// OLDER/OTHER EDITION - SO DELETE
						Logging.Instance.LogInformation(string.Format("Deleting old/other edition -Ed{0}", edition));
						try {DeleteChart(name, edition);}
						catch (Exception ex) {
							Logging.Instance.LogError("Deleting old/other edition failed", ex);
						}
					}
				}
			}
		}
	}
    }
}
