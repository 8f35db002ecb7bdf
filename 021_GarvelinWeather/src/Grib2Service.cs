/*
 * Base for services that turn GRIB2 forecast data into per-pressure entries of a type chosen by
 * the subclass. A subclass names the GRIB parameters it needs. GetEntries fetches or reuses the
 * matching file through Grib2Manager, stamps LastDownloadedDate and decodes it with GetData. A
 * file that fails to decode is deleted, so a later call downloads it again. Decoded data is kept
 * in PressureEntries keyed by an int, and the list of pressures being downloaded shares a lock
 * object with RemoveFlag, while the two category methods snap a pressure to fixed levels.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Garvelin.Common;
using Garvelin.Weather.Grib2;

namespace Garvelin.Weather
{
    public abstract class Grib2Service<TInternalData>
    {
        protected abstract string[] GetRequiredGribParameters();

        protected List<int> DispatchingPressureEntriesDownload
        {
            get { return _dispatchingPressureEntriesDownload; }
        }
        protected Dictionary<int, TInternalData> PressureEntries
        {
            get { return _pressureEntries; }
        }
        public DateTime LastDownloadedDate { get; private set; }

        /// <summary>
        /// Ordered with 9999 first, then falling from 1000 to 700 in steps of 50; both category
        /// lookups walk this order and depend on it.
        /// </summary>
        private readonly int[] _availablePressuresMillibars = new[] { 9999, 1000, 950, 900, 850, 800, 750, 700 };

        private List<int> _dispatchingPressureEntriesDownload = new List<int>();
        private Dictionary<int, TInternalData> _pressureEntries;
        /// <summary>
        /// Exposed to subclasses so that their additions to the dispatching list can take the same
        /// lock RemoveFlag uses.
        /// </summary>
        protected object _locker_4dispatchingPressureEntriesDownload = new object();

        public Grib2Service()
        {
            _pressureEntries = new Dictionary<int, TInternalData>();
        }

        /// <summary>
        /// Returns an empty list when the file is missing or cannot be read; a FormatException is
        /// passed to the caller. Records that yield no data are skipped.
        /// </summary>
        private IList<Grib2Entry> GetData(string path)
        {
            var results = new List<Grib2Entry>();
            if (File.Exists(path))
            {
                try
                {
                    foreach (var entry in Grib2Reader.Decode(path))
                    {
                        if (entry.DataF != null)
                        {
                            results.Add(entry);
                        }
                    }
                }
                catch (Exception ex) when (!(ex is FormatException))
                {
                    Logging.Instance.LogError("Grib2Service<TInternalData>", ex, ex.Message);
                }
            }
            return results;
        }

        /// <summary>
        /// With waitForWind true the download is waited on synchronously through Result, so the
        /// calling thread blocks and a failure surfaces as AggregateException; otherwise it is
        /// awaited. Either way the path is then decoded with GetData.
        /// </summary>
        protected async Task<IList<Grib2Entry>> GetEntries(int pressureMillibars, bool waitForWind)
        {
            string path = "";
            if (waitForWind)
            {
                path = Grib2Manager.GetGrib2(pressureMillibars, GetRequiredGribParameters()).Result;
            }
            else
            {
                path = await Grib2Manager.GetGrib2(pressureMillibars, GetRequiredGribParameters()).ConfigureAwait(false);
            }
            // Set in local time once a path is returned, even when the file came from the cache or
            // decoding then fails.
            LastDownloadedDate = DateTime.Now;
            try
            {
                return GetData(path);
            }
            catch (FormatException ex)
            {
                Logging.Instance.LogError("Grib2Service<T>.GetEntries(string)", ex);
                // Deleting the undecodable file matters because GetGrib2 returns any existing
                // non-empty file unchanged, so without this the same bad file would be read on
                // every call.
                File.Delete(path);
                return new List<Grib2Entry>();
            }
        }

        /// <summary>
        /// Removes only the first occurrence of the pressure from the dispatching list; any error
        /// is logged, not thrown.
        /// </summary>
        protected void RemoveFlag(int pressureMillibars)
        {
            try
            {
                if (DispatchingPressureEntriesDownload.Contains(pressureMillibars))
                {
                    lock (_locker_4dispatchingPressureEntriesDownload) DispatchingPressureEntriesDownload.RemoveAt(DispatchingPressureEntriesDownload.IndexOf(pressureMillibars));
                }
            }
            catch (Exception ex)
            {
                Logging.Instance.LogError("Grib2Service<T>.RemoveFlag(int)", ex);
            }
        }

        /// <summary>
        /// Same flow as the millibar overload for one named level, always awaiting the download.
        /// </summary>
        protected async Task<IList<Grib2Entry>> GetEntries(string level)
        {
            string path = await Grib2Manager.GetGrib2(new string[] { level }, GetRequiredGribParameters()).ConfigureAwait(false);
            LastDownloadedDate = DateTime.Now;
            try
            {
                return GetData(path);
            }
            catch (FormatException ex)
            {
                Logging.Instance.LogError("Grib2Service<T>.GetEntries(string)", ex);
                File.Delete(path);
                return new List<Grib2Entry>();
            }
        }

        /// <summary>
        /// Returns the smallest listed pressure not below millibars. Example: 920 stops at 900, the
        /// first entry below it, and returns 950; 950 returns 950, anything above 1000 returns
        /// 9999, and 700 or less returns 700.
        /// </summary>
        protected int GetPressureCategoryBelow(int millibars)
        {
            for (int i = 1; i < _availablePressuresMillibars.Length; i++)
            {
                if (_availablePressuresMillibars[i] < millibars)
                {
                    return _availablePressuresMillibars[i - 1];
                }
            }

            return _availablePressuresMillibars[_availablePressuresMillibars.Length - 1];
        }
        /// <summary>
        /// Scans from the 750 end and returns the listed pressure just after the first one above
        /// millibars. Example: 920 stops at 950 and returns 900; 900 returns 900, 1005 returns
        /// 1000, 9999 or more returns 9999, and values below 700 still return 700.
        /// </summary>
        protected int GetPressureCategoryAbove(int millibars)
        {
            for (int i = _availablePressuresMillibars.Length - 2; i >= 0; i--)
            {
                if (_availablePressuresMillibars[i] > millibars)
                {
                    return _availablePressuresMillibars[i + 1];
                }
            }

            return _availablePressuresMillibars[0];
        }
    }
}
