/*
 * Collects approach plate records by scanning every file path listed by
 * ApproachPlateReader.ApproachPlateFilePaths, tagging each record with the path it came from. The
 * tag is needed because bitmap and thumbnail lookups later reopen that same file by path. Every
 * query opens one reader per file inside a using block, so each reader is disposed before the next
 * file is opened. Results are appended in file order and never deduplicated.
 */
using System;
using System.Collections.Generic;
using Garvelin.Components.Common;
using PRITEDEX.Freedom.DataAccess.Airfields;
using PRITEDEX.Freedom.DataAccess.ApproachPlates;
using Garvelin.Components.Common.Extensions;
using PRITEDEX.Freedom.UI.Drawing;
using System.Text.RegularExpressions;

namespace PRITEDEX.Freedom.Service
{
    public static class ApproachPlateService
    {
        /// <summary>
        /// Fixed suffix of approach plate directory names; the regex in
        /// GetApproachPlatesTitleFromPath spells the same text itself, so a change here must be
        /// made there too.
        /// </summary>
        public static string ApproachPlateDirectoryExtension
        {
            get { return "approachplates"; }
        }

        [CanBeNull]
        public static string GetApproachPlatesTitleFromPath([NotNull] string path)
        {
            // Greedy .* backtracks to the backslash before a segment ending in ".approachplates"
            // followed by a backslash or the end, and the lazy group captures the name;
            // "C:\Data\Europe.approachplates\p1" gives "Europe". Forward slashes or a path with no
            // backslash before the name give null.
            var match = Regex.Match(path, @".*\\(.+?)\.approachplates(\\|$)");
            return match.Success ? match.Groups[1].Value : null;
        }


        [NotNull]
        public static IList<ApproachPlateInfoToFile> GetApproachPlatesNearAirfield([NotNull] IEnumerable<Airfield> airfields, bool getNearby)
        {
            // The airfields sequence is enumerated once per plate file, so results are grouped by
            // file and then by airfield; an airfield listed twice yields its plates twice.
            IList<ApproachPlateInfoToFile> approachPlates = new List<ApproachPlateInfoToFile>();
            foreach (var approachPlateFilePath in ApproachPlateReader.ApproachPlateFilePaths)
            {
                using (var approachPlateReader = new ApproachPlateReader(approachPlateFilePath))
                {
                    foreach (var airfield in airfields)
                    {
                        foreach (var approachPlateInfo in approachPlateReader.GetApproachPlates(airfield, getNearby))
                        {
                            approachPlates.Add(new ApproachPlateInfoToFile(approachPlateFilePath, approachPlateInfo));
                        }
                    }
                }
            }

            return approachPlates;
        }

        /// <summary>
        /// Same per-file scan as the airfield overload, but the reader matches on an ICAO code and
        /// a location instead.
        /// </summary>
        [NotNull]
        public static IList<ApproachPlateInfoToFile> GetApproachPlatesNearAirfield([NotNull] string icaoCode, Location location, bool getNearby)
        {
            IList<ApproachPlateInfoToFile> approachPlates = new List<ApproachPlateInfoToFile>();
            foreach (var approachPlateFilePath in ApproachPlateReader.ApproachPlateFilePaths)
            {
                using (var approachPlateReader = new ApproachPlateReader(approachPlateFilePath))
                {
                    foreach (var approachPlateInfo in approachPlateReader.GetApproachPlates(icaoCode, location, getNearby))
                    {
                        approachPlates.Add(new ApproachPlateInfoToFile(approachPlateFilePath, approachPlateInfo));
                    }
                }
            }

            return approachPlates;
        }

        /// <summary>
        /// Only the definition's IcaoCode is passed on; the rest of the definition is not used.
        /// </summary>
        [NotNull]
        public static IList<ApproachPlateInfoToFile> GetApproachPlatesNearAirfield([NotNull] AirfieldDefinition airfield, Location location, bool getNearby)
        {
            return ApproachPlateService.GetApproachPlatesNearAirfield(airfield.IcaoCode, location, getNearby);
        }

        /// <summary>
        /// Matches by ICAO code alone, with no location or nearby search.
        /// </summary>
        [NotNull]
        public static IList<ApproachPlateInfoToFile> GetApproachPlatesForIcaoCode([NotNull] string icaoCode)
        {
            IList<ApproachPlateInfoToFile> approachPlates = new List<ApproachPlateInfoToFile>();
            foreach (var approachPlateFilePath in ApproachPlateReader.ApproachPlateFilePaths)
            {
                using (var approachPlateReader = new ApproachPlateReader(approachPlateFilePath))
                {
                    foreach (var approachPlateInfo in approachPlateReader.GetApproachPlates(icaoCode))
                    {
                        approachPlates.Add(new ApproachPlateInfoToFile(approachPlateFilePath, approachPlateInfo));
                    }
                }
            }
            return approachPlates;
        }

        /// <summary>
        /// Reopens the archive named in the record and disposes the reader once the bitmap has been
        /// returned.
        /// </summary>
        public static NativeBitmap GetApproachPlateBitmap([NotNull] ApproachPlateInfoToFile approachPlate)
        {
            using (var approachPlateReader = new ApproachPlateReader(approachPlate.ApproachPlateFilePath))
            {
                return approachPlateReader.GetTileImage(approachPlate.ApproachPlateInfo, true);
            }
        }

        public static NativeBitmap GetApproachPlateThumbnailImage([NotNull] ApproachPlateInfoToFile approachPlate)
        {
            using (var approachPlateReader = new ApproachPlateReader(approachPlate.ApproachPlateFilePath))
            {
                return approachPlateReader.GetThumbnailImage(approachPlate.ApproachPlateInfo);
            }
        }

        /// <summary>
        /// Scans the archive with an Id predicate and returns the first match, so duplicate ids
        /// resolve to the first one read. When nothing matches, it throws an ArgumentException
        /// naming the path and id instead of returning null.
        /// </summary>
        public static ApproachPlateInfo ApproachPlateForId(string approachPlateAchivePath, int id)
        {
            using (var approachPlateReader = new ApproachPlateReader(approachPlateAchivePath))
            {
                var loadedPlates = approachPlateReader.GetApproachPlates(approachPlateInfo => approachPlateInfo.Id == id);
                if (loadedPlates.Count > 0) return loadedPlates[0];
                throw new ArgumentException("Approach plate not found: " + approachPlateAchivePath + ":" + id);
            }
        }

        /// <summary>
        /// Wraps the airfield in a one-element array and always asks for nearby plates too.
        /// </summary>
        public static IList<ApproachPlateInfoToFile> GetApproachPlates(Airfield airfield)
        {
            return ApproachPlateService.GetApproachPlatesNearAirfield(new[] { airfield }, true);
        }
    }
}
