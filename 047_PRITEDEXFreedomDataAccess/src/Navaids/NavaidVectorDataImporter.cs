/*
 * Builds the navaid vector archive from NavaidMapper records. Each NAVAID is mapped to a
 * NavaidDefinition and added through the archive builder the importer owns, with the navaid itself
 * as the single location. The builder is created with the output directory and released in
 * Dispose.
 */
using System;
using System.Collections.Generic;
using PRITEDEX.Freedom.DataAccess.Mappers;
using Garvelin.Components.Common;
using Garvelin.Vector;

namespace PRITEDEX.Freedom.DataAccess.Navaids
{
	public class NavaidVectorDataImporter : IDisposable
	{
		#region Private members

		private readonly string _outputDirPath;

		private readonly NavaidArchiveBuilder _navaidArchiveBuilder;

		#endregion

		public NavaidVectorDataImporter(string outputDirPath)
		{
            _outputDirPath = outputDirPath;

			_navaidArchiveBuilder = new NavaidArchiveBuilder(_outputDirPath);
		}
		#region IDisposable Members

		public void Dispose()
		{
			_navaidArchiveBuilder.Dispose();
		}

		#endregion		

		/// <summary>
		/// Reads the navaids of the given database, with the isProtected flag passed to the mapper,
		/// and adds every record.
		/// </summary>
		public void Import(string dbPath, bool isProtected)
		{
			NavaidMapper navaidMapper = new NavaidMapper();

			// double.MaxValue and double.MinValue alternate as the four bounds, the widest values
			// a double can hold.
			IList<NAVAID> navaids = navaidMapper.GetNavaids(dbPath, isProtected, double.MaxValue, double.MinValue, double.MaxValue, double.MinValue);
			
			for (int i = 0; i < navaids.Count; i++)
			{
				AddNavaid(navaids[i]);
			}
		}

		public void Import()
		{
			NavaidMapper navaidMapper = new NavaidMapper();

            IList<NAVAID> navaids = navaidMapper.GetNavaids(double.MaxValue, double.MinValue, double.MaxValue, double.MinValue);
			
			for (int i = 0; i < navaids.Count; i++)
			{
				AddNavaid(navaids[i]);
			}
		}

		public void AddNavaid(NAVAID navaid)
		{
			// Identification becomes NameAbbr, FreqType becomes FrequencyUnit, and the ICAO code
			// is stored as an AsciiString4.
			var navaidDef = new NavaidDefinition()
			{
                Id = navaid.Id,
			    IcaoCode = new AsciiString4(navaid.IcaoCode),
				Frequency = navaid.Frequency,
				Name = navaid.Name,
				NavaidType = navaid.NavAidType,
				NameAbbr = navaid.Identification,
                FrequencyUnit = navaid.FreqType,
			};

		    // The NAVAID record is passed as its own Location, so each shape gets exactly one
		    // point.
		    _navaidArchiveBuilder.AddShape(navaidDef, new List<Location>() { navaid } );
		}

        /// <summary>
        /// Adds an already-built definition at an explicit location, skipping the mapping from
        /// NAVAID.
        /// </summary>
        public void AddNavaid(NavaidDefinition navaid, Location location)
        {
            _navaidArchiveBuilder.AddShape(navaid, new List<Location>(){ location});
        }

        /// <summary>
        /// NavaidReader calls this to see whether the archive already exists, so the path always
        /// matches the one the builder writes.
        /// </summary>
        public static string GetOutputPath(string outputDirPath)
        {
            return NavaidArchiveBuilder.GetOutputPath(outputDirPath);
        }
    }
}
