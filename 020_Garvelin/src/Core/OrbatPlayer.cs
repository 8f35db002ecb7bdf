using System;
using Garvelin.Components.Common;

namespace Garvelin.Core {
	public class OrbatPlayer {
		/// <summary>
		/// DIS id used for matching individuals in the messages from the ThunderCloud
		/// </summary>
		public ushort DisId { get; set; }

		/// <summary>
		/// Id used to identify a player in a PDU; this can differ from the DIS id used in the ThunderCloud
		/// </summary>
		public ushort PuId { get; set; }

		public String ForceName { get; set; }

		public byte ForceType { get; set; }

		public int Colour { get; set; }

		/// <summary>
		/// Id of the platform to which this player is attached
		/// </summary>
		public ushort ParentId { get; set; }

		public byte PlatformType { get; set; }

		public ushort PlatformNameType { get; set; }

		public String Callsign { get; set; }

		public Boolean Instrumented { get; set; }

		public String Id { get; set; }

		public String Name { get; set; }

		public String Role { get; set; }

		public byte BattleStatus {
			get;
			private set;
		}

		public byte Contamination {
			get;
			private set;
		}

		/// <summary>
		/// Whether or not this player is 'visible' on one of the maps (used for searching purposes)
		/// </summary>
		public Boolean Filtered { get; set; }

		public Boolean InstrumentationStatus;
		public Location Location { get; set; }

		public event EventHandler PlayerStatusChanged;

		/// <summary>
		/// Ctor that should be used whenever a new OrbatPlayer is created
		/// </summary>
		public OrbatPlayer() {
			this.Filtered = false;
			this.Location = new Location();
		}
		/// <summary>
		/// Stores all four values and raises PlayerStatusChanged once, only if at least one differs
		/// from before.
		/// </summary>
		public void UpdateStatus(Location loc, byte bda,byte contamination,Boolean instrumentationStatus) {
			Boolean status = false;
			// Location is compared by reference, so passing a new Location object always raises
			// the event even when its coordinates are unchanged, while mutating the current one in
			// place never does.
			if (!Object.ReferenceEquals(loc, this.Location) || bda != BattleStatus || contamination != Contamination || instrumentationStatus != this.InstrumentationStatus) {
				status = true;
			}
			// Fields are assigned before the event fires so handlers see the new values.
			this.BattleStatus = bda;
			this.Contamination = contamination;
			this.InstrumentationStatus = instrumentationStatus;
			this.Location = loc;
			if (status && PlayerStatusChanged != null) {
				PlayerStatusChanged(this, EventArgs.Empty);
			}
		}
		/// <summary>
		/// Returns null when the entity is not a player; callers must check. GroupId and
		/// PlayerDisId are truncated to 16 bits, so 65537 becomes 1.
		/// </summary>
		public static OrbatPlayer FromEntity(OrbatEntity entity) {
			OrbatPlayer player = null;
			if (entity.IsPlayer) {
				player = new OrbatPlayer();
				player.Callsign = entity.PlayerCallsign;
				player.ForceName = entity.Force;
				player.Name = entity.PlayerName;
				player.Id = entity.PlayerId;
				player.ParentId = (ushort)entity.GroupId;
				player.DisId = (ushort)entity.PlayerDisId;
			}
			return player;
		}
		/// <summary>
		/// The search text is not lowercased here, so callers must pass it in lower case to match
		/// names or callsigns.
		/// </summary>
		public bool IsSearchMatch(string search) {
			bool match = (this.Name != null && this.Name.ToLower().IndexOf(search) >= 0) || (this.Callsign != null && this.Callsign.ToLower().IndexOf(search) >= 0);
			if (SettingsManager.ShowOrbatDebugInfo) {
				// With debug info on, the PuId digits also match, so "12" finds PuId 412.
				match |= this.PuId.ToString().IndexOf(search) >= 0;
			}
			return match;
		}
	}
}
