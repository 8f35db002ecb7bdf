using System;
using System.Collections.Generic;
using System.IO;
using Garvelin.Components.Common;
using Garvelin.IO;
using Garvelin.IO.Archive;
using PRITEDEX.Freedom.DataAccess.Charts;
using PRITEDEX.Freedom.Settings;
using PRITEDEX.Freedom.UI.Drawing;

namespace PRITEDEX.Freedom.DataAccess.ApproachPlates
{
    /// <summary>
    /// Reads one approach plate archive: the folder &lt;name&gt;.approachplates beside the chart
    /// series holds the string-keyed archive &lt;name&gt;.abxa. Its INDEX entry is the array of
    /// <see cref="ApproachPlateInfo"/> records; each plate image is stored under its id, and its
    /// thumbnail, where there is one, under THUMB&lt;id&gt;, both in a tile image format.
    /// </summary>
    public class ApproachPlateReader : IDisposable
    {
        public const string DIRECTORY_EXTENSION = ".approachplates";
        public const string ARCHIVE_EXTENSION = ".abxa";
        public const string INDEX_KEY = "INDEX";
        public const string THUMBNAIL_KEY_PREFIX = "THUMB";

        private readonly KeyedArchiveReader<string> _archive;
        private IList<ApproachPlateInfo> _approachPlates;

        public ApproachPlateReader(string approachPlatesArchivePath)
        {
            _archive = ArchiveFactory.OpenStringKeyedArchive(approachPlatesArchivePath, false);
        }

        /// <summary>
        /// The archives of every approach plate folder in the chart directories.
        /// </summary>
        public static IEnumerable<string> ApproachPlateFilePaths
        {
            get
            {
                var paths = new List<string>();
                foreach (var chartDirectory in MapSeriesReader.ChartDirectories)
                {
                    if (!Directory.Exists(chartDirectory)) continue;
                    foreach (var directory in Directory.GetDirectories(chartDirectory, "*" + DIRECTORY_EXTENSION))
                    {
                        var path = Path.Combine(directory, Path.GetFileNameWithoutExtension(directory) + ARCHIVE_EXTENSION);
                        if (File.Exists(path)) paths.Add(path);
                    }
                }
                return paths;
            }
        }

        /// <summary>
        /// The archive of the approach plate set of that name in the charts directory.
        /// </summary>
        public static string GetApproachPlatesArchivePath(string name)
        {
            return Path.Combine(SystemSettings.Current.ChartsDirectory, name + DIRECTORY_EXTENSION, name + ARCHIVE_EXTENSION);
        }

        public static NativeBitmap GetMapTileForApproachPlate(string approachPlatesArchivePath, ApproachPlateInfo approachPlate, bool reverseLineOrder)
        {
            using (var reader = new ApproachPlateReader(approachPlatesArchivePath))
            {
                return reader.GetTileImage(approachPlate, reverseLineOrder);
            }
        }

        private IList<ApproachPlateInfo> AllApproachPlates
        {
            get
            {
                if (_approachPlates == null)
                {
                    var index = _archive.GetStream(INDEX_KEY);
                    _approachPlates = index.GetStructureArray<ApproachPlateInfo>(0, (int)(index.Length / ValueTypeHelper.GetSize<ApproachPlateInfo>()));
                }
                return _approachPlates;
            }
        }

        public IList<ApproachPlateInfo> GetApproachPlates(Func<ApproachPlateInfo, bool> predicate)
        {
            var approachPlates = new List<ApproachPlateInfo>();
            foreach (var approachPlate in AllApproachPlates)
            {
                if (predicate(approachPlate)) approachPlates.Add(approachPlate);
            }
            return approachPlates;
        }

        public IList<ApproachPlateInfo> GetApproachPlates(string icaoCode)
        {
            return GetApproachPlates(plate => plate.IcaoCode == icaoCode);
        }

        /// <summary>
        /// The plates of the airfield's ICAO code, and with getNearby also the plates whose
        /// extent holds the location.
        /// </summary>
        public IList<ApproachPlateInfo> GetApproachPlates(string icaoCode, Location location, bool getNearby)
        {
            return GetApproachPlates(plate => plate.IcaoCode == icaoCode || (getNearby && location != null &&
                plate.BottomLatitude <= location.Latitude && location.Latitude <= plate.TopLatitude &&
                plate.LeftLongitude <= location.Longitude && location.Longitude <= plate.RightLongitude));
        }

        public IList<ApproachPlateInfo> GetApproachPlates(Airfield airfield, bool getNearby)
        {
            return GetApproachPlates(airfield.Code, airfield.Location, getNearby);
        }

        public NativeBitmap GetTileImage(ApproachPlateInfo approachPlate, bool reverseLineOrder)
        {
            return ImageFromKey(approachPlate.Id.ToString(), reverseLineOrder);
        }

        /// <summary>
        /// Null when the archive holds no thumbnail for the plate.
        /// </summary>
        public NativeBitmap GetThumbnailImage(ApproachPlateInfo approachPlate)
        {
            return ImageFromKey(THUMBNAIL_KEY_PREFIX + approachPlate.Id, false);
        }

        private NativeBitmap ImageFromKey(string key, bool reverseLineOrder)
        {
            if (!_archive.ContainsKey(key)) return null;
            using (var stream = new MemoryStream(_archive.GetStream(key).GetBytes()))
            {
                return ImageFormat.FromStream(stream)?.ToNativeBitmap(reverseLineOrder);
            }
        }

        public void Dispose()
        {
            _archive.Dispose();
        }
    }
}
