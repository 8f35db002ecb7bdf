using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using Garvelin.Common;
using Garvelin.ThunderCloud.LiveComms.CommsPacket;

namespace Garvelin.Core
{
	/// <summary>
	/// The program's one ORBAT (forces, groups, players) with the situational data of the AWES
	/// exercise feed (control measures, indirect fire, obstacles, NBC missions, plan names): built
	/// from the ThunderCloud download and kept current from the feed's packets. The user's filters
	/// and the symbol library live in <see cref="OrbatFolder"/>.
	/// </summary>
	public class OrbatManager
	{
		public static readonly OrbatManager Instance = new OrbatManager();

		/// <summary>
		/// The symbol library (XML, root "symbol-library") and its platform lookup (CSV), in the
		/// "symbols" folder beside the symbol images.
		/// </summary>
		private const string SymbolLibraryFile = "symbol-library.xml";
		private const string SymbolLookupFile = "symbol-lookup.csv";
		private const string Puid2DisidFile = "puid2disid.csv";
		private const string PlayerFiltersFile = "PlayerFilters.xml";
		private const string GroupFiltersFile = "GroupFilters.xml";

		private Puid2Disid _puid2Disid;

		/// <summary>
		/// Raised with the group or the player that was added or changed.
		/// </summary>
		public event EventHandler<OrbatChangedEventArgs> OrbatChanged;

		/// <summary>
		/// Raised when the ORBAT has been emptied (the feed reinitialised).
		/// </summary>
		public event EventHandler OrbatReset;

		/// <summary>
		/// Raised when a whole ORBAT download has been applied.
		/// </summary>
		public event EventHandler OrbatReceived;

		/// <summary>
		/// Raised when a player's position or status changes.
		/// </summary>
		public event EventHandler OrbatPlayerUpdate;

		private OrbatManager()
		{
			Orbat = new Orbat();
			SituationalData = new SituationalData();
			Filter = OrbatFilter.Deserialize(SettingsManager.OrbatFilter);
			SymbolLibrary = LoadSymbolLibrary();
		}

		/// <summary>
		/// The folder of the ORBAT's files: filters, the PUID to DIS id table, the symbol library.
		/// </summary>
		public static string OrbatFolder
		{
			get { return Path.Combine(SettingsManager.DataDirectory, "Orbat"); }
		}

		/// <summary>
		/// The ORBAT follows the AWES feed setting.
		/// </summary>
		public bool Enabled
		{
			get { return SettingsManager.EnableAwesFeed; }
		}

		public Orbat Orbat { get; private set; }

		public SituationalData SituationalData { get; private set; }

		public OrbatFilter Filter { get; private set; }

		public AwesSymbolLibrary SymbolLibrary { get; private set; }

		#region Packets

		/// <summary>
		/// Applies a packet of the AWES feed: group and player organisation packets change the
		/// ORBAT, the rest go to the situational data.
		/// </summary>
		public void ProcessPacket(Packet packet)
		{
			switch (packet.PacketType)
			{
				case PacketType.AwesGroupOrg:
					foreach (AwesGroupOrgData data in ((AwesGroupOrgPacket)packet).GroupOrgData)
					{
						UpdateGroup(new OrbatGroup
						{
							Id = data.Id,
							Name = DecodeText(data.GroupName),
							ForceType = (ForceType)data.ForceType,
							Colour = data.Colour,
							ParentId = data.ParentId
						});
					}
					break;
				case PacketType.AwesPlayerOrg:
					foreach (AwesPlayerOrgData data in ((AwesPlayerOrgPacket)packet).PlayerOrgData)
					{
						UpdatePlayer(new OrbatPlayer
						{
							PuId = data.Id,
							ForceName = DecodeText(data.ForceName),
							ForceType = data.ForceType,
							Colour = data.Colour,
							ParentId = data.ParentId,
							PlatformType = data.PlatformType,
							PlatformNameType = data.PlatformName,
							Callsign = DecodeText(data.Callsign),
							Instrumented = data.Instrumentation != 0
						});
					}
					break;
				default:
					SituationalData.UpdateFromPacket(packet);
					break;
			}
		}

		private static string DecodeText(byte[] text)
		{
			return text == null ? string.Empty : Encoding.UTF8.GetString(text).TrimEnd('\0', ' ');
		}

		/// <summary>
		/// Empties the ORBAT and the situational data (the exercise was reinitialised).
		/// </summary>
		public void ResetOrbat()
		{
			Orbat.Clear();
			SituationalData.Clear();
			OrbatReset?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Removes the area weapons: indirect fire, obstacles and NBC missions.
		/// </summary>
		public void ResetAreaWeapons()
		{
			SituationalData.ClearAreaWeapons();
		}

		public void ClearSituationalData()
		{
			SituationalData.Clear();
		}

		public void RaiseOrbatReceived()
		{
			OrbatReceived?.Invoke(this, EventArgs.Empty);
		}

		#endregion

		#region Groups and players

		public OrbatGroup GroupFromData(Components.ThunderCloud.Client.OrbatGroup data)
		{
			return new OrbatGroup
			{
				Id = data.Id,
				Name = data.GroupName,
				ForceType = (ForceType)data.ForceType,
				Colour = data.Colour,
				ParentId = data.ParentId
			};
		}

		public OrbatPlayer PlayerFromData(Components.ThunderCloud.Client.OrbatPlayer data)
		{
			return new OrbatPlayer
			{
				PuId = data.Id,
				ForceName = data.ForceName,
				ForceType = data.ForceType,
				Colour = data.Colour,
				ParentId = data.ParentId,
				PlatformType = data.PlatformType,
				PlatformNameType = data.PlatformName,
				Callsign = data.Callsign,
				Instrumented = data.Instrumentation != 0
			};
		}

		/// <summary>
		/// Adds the group to the force of its type (made when missing) under its parent, or copies
		/// its values onto the group of the same id.
		/// </summary>
		public void UpdateGroup(OrbatGroup group)
		{
			OrbatGroup existing = GetGroup(group.Id);
			if (existing == null)
			{
				GetOrAddForce(group.ForceType).AddGroup(group);
				GetGroup(group.ParentId)?.AddChild(group);
				existing = group;
			}
			else
			{
				existing.Name = group.Name;
				existing.Colour = group.Colour;
				existing.ForceType = group.ForceType;
				if (existing.ParentId != group.ParentId)
				{
					GetGroup(existing.ParentId)?.RemoveChild(existing.Id);
					existing.ParentId = group.ParentId;
					GetGroup(existing.ParentId)?.AddChild(existing);
				}
			}

			OrbatChanged?.Invoke(this, new OrbatChangedEventArgs(existing, null));
		}

		/// <summary>
		/// Adds the player to its group (and the group's force), or copies its values onto the
		/// player of the same PUID, moving it when its group changed.
		/// </summary>
		public void UpdatePlayer(OrbatPlayer player)
		{
			OrbatPlayer existing = GetPlayer(player.PuId);
			if (existing == null)
			{
				existing = player;
				existing.PlayerStatusChanged += HandlePlayerStatusChanged;
				AddToGroup(existing);
			}
			else
			{
				existing.ForceName = player.ForceName;
				existing.ForceType = player.ForceType;
				existing.Colour = player.Colour;
				existing.PlatformType = player.PlatformType;
				existing.PlatformNameType = player.PlatformNameType;
				existing.Callsign = player.Callsign;
				existing.Instrumented = player.Instrumented;
				if (existing.ParentId != player.ParentId)
				{
					GetGroup(existing.ParentId)?.RemovePlayer(existing.PuId);
					foreach (var force in Orbat.Forces)
					{
						force.Players.Remove(existing);
					}
					existing.ParentId = player.ParentId;
					AddToGroup(existing);
				}
			}

			OrbatChanged?.Invoke(this, new OrbatChangedEventArgs(null, existing));
		}

		private void AddToGroup(OrbatPlayer player)
		{
			OrbatGroup group = GetGroup(player.ParentId);
			if (group == null)
			{
				Logging.Instance.LogInformation(string.Format("ORBAT: no group {0} for player {1}", player.ParentId, player.PuId));
				return;
			}

			group.AddPlayer(player);
			OrbatForce force = Orbat.Forces.FirstOrDefault(f => f.Groups.Contains(group));
			if (force != null && !force.Players.Contains(player))
			{
				force.Players.Add(player);
			}
		}

		private OrbatForce GetOrAddForce(ForceType forceType)
		{
			OrbatForce force = Orbat.GetForce((byte)forceType);
			if (force == null)
			{
				force = new OrbatForce(forceType.ToString(), forceType);
				Orbat.Forces.Add(force);
			}

			return force;
		}

		private void HandlePlayerStatusChanged(object sender, EventArgs e)
		{
			OrbatPlayerUpdate?.Invoke(sender, e);
		}

		public OrbatPlayer GetPlayer(int id)
		{
			return Orbat.GetPlayer(id);
		}

		public OrbatGroup GetGroup(int id)
		{
			return Orbat.GetGroup(id);
		}

		/// <summary>
		/// Sets the DIS id of a player row read from an ORBAT file from the PUID to DIS id table
		/// (puid2disid.csv in the ORBAT folder), when there is one.
		/// </summary>
		public void UpdateEntityDisId(OrbatEntity entity)
		{
			if (_puid2Disid == null)
			{
				_puid2Disid = new Puid2Disid();
				string path = Path.Combine(OrbatFolder, Puid2DisidFile);
				if (File.Exists(path))
				{
					_puid2Disid.Load(path);
				}
			}

			_puid2Disid.UpdateEntity(entity);
		}

		#endregion

		#region Filters

		/// <summary>
		/// A player is hidden when it or one of its groups is hidden, or when the filter hides its
		/// platform type or its battle damage state.
		/// </summary>
		public bool IsPlayerFiltered(OrbatPlayer player)
		{
			if (player.Filtered)
			{
				return true;
			}

			OrbatGroup group = GetGroup(player.ParentId);
			if (group != null && group.Filtered)
			{
				return true;
			}

			return !Filter.GetPlatformFilter((PlatformType)player.PlatformType) || !Filter.GetBdaFilter(player.BattleStatus);
		}

		/// <summary>
		/// Keeps each player's and group's hidden state, so a new ORBAT download can restore it.
		/// </summary>
		public void SavePlayerFilters()
		{
			try
			{
				var players = new Dictionary<int, bool>();
				foreach (OrbatPlayer player in Orbat.GetPlayers())
				{
					players[player.PuId] = player.Filtered;
				}
				SerializeFilters(players, PlayerFiltersFile);

				var groups = new Dictionary<int, bool>();
				foreach (OrbatGroup group in Orbat.GetGroups())
				{
					groups[group.Id] = group.FilterState == TriState.True;
				}
				SerializeFilters(groups, GroupFiltersFile);
			}
			catch (Exception ex)
			{
				Logging.Instance.LogError("Failed to save the player filters", ex);
			}
		}

		public void RestorePlayerFilters()
		{
			var groups = DeserialiseFilters(GroupFiltersFile);
			foreach (OrbatGroup group in Orbat.GetGroups())
			{
				if (groups.ContainsKey(group.Id))
				{
					group.FilterState = groups[group.Id] ? TriState.True : TriState.False;
				}
			}

			var players = DeserialiseFilters(PlayerFiltersFile);
			foreach (OrbatPlayer player in Orbat.GetPlayers())
			{
				if (players.ContainsKey(player.PuId))
				{
					player.Filtered = players[player.PuId];
				}
			}
		}

		public void SaveSituationalAwarenessFilters()
		{
			SituationalData.SaveObstacleFilters();
			SituationalData.SaveNbcFilters();
			SituationalData.SaveControlMeasureFilters();
			SituationalData.SaveIndirectFireFilters();
		}

		public void RestoreSituationalAwarenessFilters()
		{
			SituationalData.LoadObstacleFilters();
			SituationalData.LoadNbcFilters();
			SituationalData.LoadControlMeasureFilters();
			SituationalData.LoadIndirectFireFilters();
		}

		/// <summary>
		/// Writes id/value pairs as FilterItem elements to the file of that name in the ORBAT folder.
		/// </summary>
		public static void SerializeFilters(Dictionary<int, bool> filters, string fileName)
		{
			Directory.CreateDirectory(OrbatFolder);
			var items = filters.Select(kv => new FilterItem { Id = kv.Key, Value = kv.Value }).ToArray();
			var serializer = new XmlSerializer(typeof(FilterItem[]));
			using (var stream = File.Create(Path.Combine(OrbatFolder, fileName)))
			{
				serializer.Serialize(stream, items);
			}
		}

		/// <summary>
		/// Reads what <see cref="SerializeFilters"/> wrote; no file gives no entries.
		/// </summary>
		public static Dictionary<int, bool> DeserialiseFilters(string fileName)
		{
			var result = new Dictionary<int, bool>();
			string path = Path.Combine(OrbatFolder, fileName);
			if (!File.Exists(path))
			{
				return result;
			}

			var serializer = new XmlSerializer(typeof(FilterItem[]));
			using (var stream = File.OpenRead(path))
			{
				foreach (FilterItem item in (FilterItem[])serializer.Deserialize(stream))
				{
					result[item.Id] = item.Value;
				}
			}

			return result;
		}

		#endregion

		#region Colours and symbols

		/// <summary>
		/// The feed's colours are Windows colour values (red in the low byte, 0x00BBGGRR); with the
		/// "ORBAT RGB colour" setting they are read as 0x00RRGGBB instead.
		/// </summary>
		public OrbatColour GetColour(int colour)
		{
			Color c = ToColor(colour);
			return new OrbatColour(c.R, c.G, c.B);
		}

		/// <summary>
		/// The name of the colour when it is a named colour (e.g. "Red"), else its hex form
		/// "#RRGGBB".
		/// </summary>
		public string GetColourName(int colour)
		{
			Color c = ToColor(colour);
			foreach (KnownColor known in Enum.GetValues(typeof(KnownColor)))
			{
				Color k = Color.FromKnownColor(known);
				if (!k.IsSystemColor && k.A == 255 && k.R == c.R && k.G == c.G && k.B == c.B)
				{
					return k.Name;
				}
			}

			return string.Format("#{0:X2}{1:X2}{2:X2}", c.R, c.G, c.B);
		}

		private static Color ToColor(int colour)
		{
			byte low = (byte)colour;
			byte middle = (byte)(colour >> 8);
			byte high = (byte)(colour >> 16);

			return SettingsManager.OrbatRgbColour
				? Color.FromArgb(high, middle, low)
				: Color.FromArgb(low, middle, high);
		}

		/// <summary>
		/// The symbol library from the ORBAT folder's "symbols" folder, with its platform lookup;
		/// an empty library when there is none.
		/// </summary>
		private static AwesSymbolLibrary LoadSymbolLibrary()
		{
			string folder = Path.Combine(OrbatFolder, "symbols");
			string path = Path.Combine(folder, SymbolLibraryFile);
			AwesSymbolLibrary library = null;
			try
			{
				if (File.Exists(path))
				{
					var serializer = new XmlSerializer(typeof(AwesSymbolLibrary));
					using (var stream = File.OpenRead(path))
					{
						library = (AwesSymbolLibrary)serializer.Deserialize(stream);
					}
				}
			}
			catch (Exception ex)
			{
				Logging.Instance.LogError("Failed to load the symbol library " + path, ex);
			}

			library = library ?? new AwesSymbolLibrary { Symbols = new List<AwesSymbol>() };

			string lookup = Path.Combine(folder, SymbolLookupFile);
			if (File.Exists(lookup))
			{
				library.LoadLookup(lookup);
			}

			return library;
		}

		#endregion
	}
}
