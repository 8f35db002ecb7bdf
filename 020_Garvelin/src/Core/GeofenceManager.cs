using System;
using System.Collections.Generic;
using System.IO;
using Garvelin.Common;

namespace Garvelin.Core
{
	/// <summary>
	/// The geofences in force: those of the group's geofence files (DocumentManager's
	/// GeofencesDirectory, *.geofence.xml) and the cordons around points of interest.
	/// </summary>
	public class GeofenceManager
	{
		public static GeofenceManager Shared { get; } = new GeofenceManager();

		private readonly object _lock = new object();
		private IList<Geofence> _fileGeofences = new List<Geofence>();
		private IList<Geofence> _poiCordons = new List<Geofence>();

		private GeofenceManager()
		{
		}

		/// <summary>
		/// A copy of the file geofences followed by the cordons.
		/// </summary>
		public IList<Geofence> Geofences
		{
			get
			{
				lock (_lock)
				{
					var all = new List<Geofence>(_fileGeofences);
					all.AddRange(_poiCordons);
					return all;
				}
			}
		}

		/// <summary>
		/// Reads the geofence files again; a file that cannot be read is logged and left out.
		/// </summary>
		public void Reload()
		{
			var geofences = new List<Geofence>();
			string directory = DocumentManager.Instance.GeofencesDirectory;
			if (Directory.Exists(directory))
			{
				foreach (string path in Directory.GetFiles(directory, "*" + Geofence.FileExtension))
				{
					try
					{
						geofences.Add(Geofence.FromXmlFile(path));
					}
					catch (Exception ex)
					{
						Logging.Instance.LogError("GeofenceManager.Reload() - could not read " + path, ex);
					}
				}
			}

			lock (_lock)
			{
				_fileGeofences = geofences;
			}
		}

		/// <summary>
		/// Replaces the cordons around points of interest.
		/// </summary>
		public void RefreshPoiCordons(IList<Geofence> geofences)
		{
			lock (_lock)
			{
				_poiCordons = new List<Geofence>(geofences);
			}
		}
	}
}
