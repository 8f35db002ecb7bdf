/*
 * Keeps the in-memory situational picture: indirect fire, obstacles, NBC missions, control
 * measures, plan names and short-lived direct fire events, each held in its own AdsaCollection.
 * Load fills the collections from a SituationalAwareness object and then reapplies saved filter
 * files, while UpdateFromPacket applies incoming comms packets one at a time. Each collection is
 * given its matching Update method as a callback. Those methods find an existing item by id, then
 * remove it on a status value, overwrite its fields, or add a new item, and then raise
 * SituationalDataUpdated. A repeating timer removes direct fire events about three seconds after
 * they arrive.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Linq;
using System.Text;
using Foundation;
using Garvelin.Common;
using Garvelin.Components.ThunderCloud.Client;
using Garvelin.ThunderCloud.LiveComms.CommsPacket;

namespace Garvelin.Core
{
    public class SituationalData
    {
        /// <summary>
        /// Load and Add(IndirectFireElement) keep only elements with Status below 3, and
        /// UpdateIndirectFire treats Status 3 as a removal.
        /// </summary>
        public AdsaCollection<IndirectFireElement> IndirectFire { get; private set; }
        public AdsaCollection<Obstacle> Obstacles { get; private set; }
        public AdsaCollection<NbcMission> NbcMissions { get; private set; }
        public AdsaCollection<ControlMeasure> ControlMeasures { get; private set; }
        public AdsaCollection<PlanName> PlanNames { get; private set; }
 
        /// <summary>
        /// Touched by packet handling, the flush timer and GetDirectFireSnapshot, so every read and
        /// write of it in this class takes a lock on this collection object.
        /// </summary>
        public AdsaCollection<AwesDirectFireEvent> DirectFireEngagements { get; private set; }

        /// <summary>
        /// Raised after each incremental change: once per direct fire packet, once per flush that
        /// removes something, and at the end of every Update and Delete method.
        /// </summary>
        public event EventHandler SituationalDataUpdated;

        /// <summary>
        /// True only between the start and end of Load; the Add overloads use it to choose Push
        /// over Add.
        /// </summary>
        private bool _loading = false;

        /// <summary>
        /// Repeating timer created in the constructor. It drives expiry of direct fire events,
        /// which have no other removal path in this class.
        /// </summary>
        private NSTimer _directFireTimer;
        

        public SituationalData()
        {
            
            IndirectFire = new AdsaCollection<IndirectFireElement>(t => UpdateIndirectFire(t));
            Obstacles = new AdsaCollection<Obstacle>(t => UpdateObstacle(t));
            NbcMissions = new AdsaCollection<NbcMission>(t => UpdateNbcMission(t));
            ControlMeasures = new AdsaCollection<ControlMeasure>(t => UpdateControlMeasure(t));
            PlanNames = new AdsaCollection<PlanName>(t => UpdatePlanName(t));
            DirectFireEngagements = new AdsaCollection<AwesDirectFireEvent>(t => UpdateDirectFireEvent(t));

            // The five-second tick plus the three-second expiry means an event stays between 3 and
            // about 8 seconds. For example, an event added at t=0 expires at t=3; if ticks fall at
            // t=2.9 and t=7.9, it is removed at 7.9.
            _directFireTimer = NSTimer.CreateRepeatingScheduledTimer(5, timer => FlushExpiredDirectFireEvents());
            
        }
        

        /// <summary>
        /// Clears the five Load-managed collections but not DirectFireEngagements, so live direct
        /// fire events survive a reload.
        /// </summary>
        public void Clear()
        {
            IndirectFire.Clear();
            Obstacles.Clear();
            NbcMissions.Clear();
            ControlMeasures.Clear();
            PlanNames.Clear();
        }
        /// <summary>
        /// Clears only the area weapon collections; control measures and plan names stay.
        /// </summary>
        public void ClearAreaWeapons()
        {
            IndirectFire.Clear();
            Obstacles.Clear();
            NbcMissions.Clear();
        }

        /// <summary>
        /// Call order matters. The flag is set, the collections are cleared and refilled, and the
        /// flag is cleared. ProcessQueue then runs on each collection, and only then are the saved
        /// filters applied to the loaded items.
        /// </summary>
        public void Load(SituationalAwareness sa)
        {
            // Set before Clear, so any Add overload call made while the loops run goes to Push
            // instead of Add.
            _loading = true;

            Clear();

            foreach (IndirectFireElement i in sa.IndirectFireElements)
            {
                // Elements with Status 3 or more are dropped, matching the removal rule in
                // UpdateIndirectFire.
                if (i.Status < 3) IndirectFire.Add(i);
            }
            foreach (Obstacle o in sa.Obstacles)
            {
                Obstacles.Add(o);
            }
            foreach (NbcMission n in sa.NbcMissions)
            {
                NbcMissions.Add(n);
            }
            foreach (ControlMeasure cm in sa.ControlMeasures)
            {
                ControlMeasures.Add(cm);
            }
            foreach (PlanName pn in sa.PlanNames)
            {
                PlanNames.Add(pn);
            }

            _loading = false;

            // Runs after _loading is false, so Add overload calls made from here on use Add
            // directly.
            IndirectFire.ProcessQueue();
            Obstacles.ProcessQueue();
            NbcMissions.ProcessQueue();
            ControlMeasures.ProcessQueue();
            PlanNames.ProcessQueue();

            // Filters are matched by id against whatever Data holds now, so they must run after
            // the collections are filled; items missing at this point get no saved filter.
            LoadObstacleFilters();
            LoadControlMeasureFilters();
            LoadIndirectFireFilters();
            LoadNbcFilters();
        }

        /// <summary>
        /// An element with Status 3 or higher is discarded silently on both paths, whether or not a
        /// Load is running.
        /// </summary>
        public void Add(IndirectFireElement e)
        {
            if (e.Status < 3)
            {
                if (_loading)
                {
                    IndirectFire.Push(e);
                }
                else
                {
                    IndirectFire.Add(e);
                }
            }
        }

        public void Add(Obstacle e)
        {
            if (_loading)
            {
                Obstacles.Push(e);
            }
            else
            {
                Obstacles.Add(e);
            }
        }

        public void Add(NbcMission e)
        {
            if (_loading)
            {
                NbcMissions.Push(e);
            }
            else
            {
                NbcMissions.Add(e);
            }
        }

        public void Add(ControlMeasure e)
        {
            if (_loading)
            {
                ControlMeasures.Push(e);
            }
            else
            {                
                ControlMeasures.Add(e);
            }
        }

        public void Add(PlanName e)
        {
            if (_loading)
            {
                PlanNames.Push(e);
            }
            else
            {
                PlanNames.Add(e);
            }
        }

        /// <summary>
        /// Dispatches on PacketType. Typed payloads are cast with as, so the cast gives null when
        /// the runtime type does not match. Translated items go through the same Update methods the
        /// collections use as callbacks.
        /// </summary>
        public void UpdateFromPacket(ThunderCloud.LiveComms.CommsPacket.Packet pkt)
        {
            switch (pkt.PacketType)
            {
                case ThunderCloud.LiveComms.CommsPacket.PacketType.DirectFire:
                    Console.WriteLine("Got DirectFire update");
                    var directFirePkg = pkt as ThunderCloud.LiveComms.CommsPacket.AwesDirectFirePacket;
                    // Direct fire packets carry a batch of events, so they are handled without the
                    // translator and raise the update event once per packet.
                    UpdateDirectFire(directFirePkg);
                    break;
                case ThunderCloud.LiveComms.CommsPacket.PacketType.ControlMeasure:
                    Console.WriteLine("Got ControlMeasure update");
                    ControlMeasure cm = SituationDataPackageTranslator.FromPacket(pkt as ThunderCloud.LiveComms.CommsPacket.AwesControlMeasurePacket);
                    Logging.Instance.LogInformation(String.Format("Got ControlMeasurePacket: Command {0}", cm.Command));
                    UpdateControlMeasure(cm);
                    break;
                case ThunderCloud.LiveComms.CommsPacket.PacketType.DeleteMeasure:
                    Console.WriteLine("Got DeleteMeasure update");
                    var deletePacket = pkt as ThunderCloud.LiveComms.CommsPacket.AwesControlMeasureDeletePacket;
                    // A PlanId of 0 wipes all control measures and plan names; any other value
                    // removes one plan's measures and its name.
                    DeleteControlMeasures(deletePacket.PlanId);
                    break;
                case ThunderCloud.LiveComms.CommsPacket.PacketType.IndirectFire:
                    Console.WriteLine("Got IndirectFire update");
                    IndirectFireElement i = SituationDataPackageTranslator.FromPacket(pkt as ThunderCloud.LiveComms.CommsPacket.AwesIndirectFirePacket);
                    UpdateIndirectFire(i);
                    break;
                case ThunderCloud.LiveComms.CommsPacket.PacketType.NbcMission:
                    Console.WriteLine("Got NbcMission update");
                    NbcMission n = SituationDataPackageTranslator.FromPacket(pkt as ThunderCloud.LiveComms.CommsPacket.AwesNbcMissionPacket);
                    UpdateNbcMission(n);
                    break;
                case ThunderCloud.LiveComms.CommsPacket.PacketType.ObstacleOrMinefield:
                    Console.WriteLine("Got ObstacleOrMinefield update");
                    Obstacle o = SituationDataPackageTranslator.FromPacket(pkt as ThunderCloud.LiveComms.CommsPacket.AwesObstaclePacket);
                    UpdateObstacle(o);
                    break;
                case ThunderCloud.LiveComms.CommsPacket.PacketType.PlanName:
                    Console.WriteLine("Got PlanName update");
                    PlanName p = SituationDataPackageTranslator.FromPacket(pkt as ThunderCloud.LiveComms.CommsPacket.AwesPlanNamePacket);
                    UpdatePlanName(p);
                    break;
                case ThunderCloud.LiveComms.CommsPacket.PacketType.Reinitialise:
                    Console.WriteLine("Got Reinitialise update");
                    // Reinitialise and ClearAreaWeapons are handed to the OrbatManager singleton
                    // rather than to this object's Clear methods.
                    OrbatManager.Instance.ResetOrbat();
                    break;
                case ThunderCloud.LiveComms.CommsPacket.PacketType.ClearAreaWeapons:
                    Console.WriteLine("Got ClearAreaWeapons update");
                    OrbatManager.Instance.ResetAreaWeapons();
                    break;

                default:
                    Console.WriteLine("Unsupported packet type {0}", pkt.PacketType);
                    break;
            }
        }


		/// <summary>
		/// Builds a text dump: a header with the length in decimal and four-digit hex, then one
		/// line per 16 bytes, then a final line for the remainder. For 20 bytes, fullLines is 1 and
		/// lastCount is 4, giving lines at 0000 and 0010. For 32 bytes, lastCount is 0, so the last
		/// line is just "0020: ".
		/// </summary>
		string GetHexString(byte[] data) 
		{
			var sb = new System.Text.StringBuilder();

			sb.AppendFormat("Raw packet data. Length = {0} (0x{0:X4})\n", data.Length);

			int fullLines = data.Length / 16;
			int lastCount = data.Length - fullLines * 16;
			int offset = 0;

			for (int i = 0; i < fullLines; i++)
			{
				sb.AppendLine(GetHexLine(data, offset, 16));
				offset += 16;
			}

			sb.AppendLine(GetHexLine(data, offset, lastCount));
			return sb.ToString();
		}

		/// <summary>
		/// Writes each byte as two uppercase hex digits plus a space, after the offset in four hex
		/// digits. For example, offset 16 with bytes 10 and 255 gives "0010: 0A FF ".
		/// </summary>
		string GetHexLine(byte[] data, int offset, int count)
		{
			var sb = new System.Text.StringBuilder();

			for (int i = 0; i < count; ++i)
				sb.AppendFormat("{0:X2} ", data[offset + i]);

			return string.Format("{0:X4}: {1}", offset, sb);
		}

        /// <summary>
        /// Adds every event in the packet before raising SituationalDataUpdated once, so listeners
        /// see the whole batch.
        /// </summary>
        private void UpdateDirectFire(ThunderCloud.LiveComms.CommsPacket.AwesDirectFirePacket pkt)
        {
            foreach (ThunderCloud.LiveComms.CommsPacket.AwesDirectFireEvent e in pkt.Events)
            {
                UpdateDirectFireEvent(e);
            }
            
            if (SituationalDataUpdated != null) SituationalDataUpdated(this, EventArgs.Empty);

        }

        private void UpdateDirectFireEvent(ThunderCloud.LiveComms.CommsPacket.AwesDirectFireEvent evt)
        {
            // The expiry is stamped on arrival in UTC, three seconds ahead, overwriting any Expiry
            // already on the event.
            evt.Expiry = DateTime.UtcNow + new TimeSpan(0, 0, 3);

            // Shares this lock with FlushExpiredDirectFireEvents and GetDirectFireSnapshot, so
            // timer-driven removal cannot interleave with this add.
            lock (DirectFireEngagements)
            {
                DirectFireEngagements.Add(evt);
            }
        }

        /// <summary>
        /// Also called by the repeating timer every five seconds. It removes events whose Expiry
        /// has passed and raises the update event only when at least one was removed.
        /// </summary>
        public void FlushExpiredDirectFireEvents()
        {
            // An unlocked count check that skips the lock when there is nothing to scan.
            if (DirectFireEngagements.Data.Count > 0)
            {
                // Expired events are collected first and removed after the scan, so the foreach
                // over Data does not run while the collection changes.
                var toFlush = new List<ThunderCloud.LiveComms.CommsPacket.AwesDirectFireEvent>();
                lock (DirectFireEngagements)
                {
                    foreach (ThunderCloud.LiveComms.CommsPacket.AwesDirectFireEvent e in DirectFireEngagements.Data)
                    {
                        if (e.Expiry < DateTime.UtcNow) toFlush.Add(e);
                    }
                    if (toFlush.Count > 0)
                    {
                        foreach (ThunderCloud.LiveComms.CommsPacket.AwesDirectFireEvent e in toFlush)
                        {
                            DirectFireEngagements.Remove(e);
                        }

                        // Raised while the lock is still held, so a handler that calls
                        // GetDirectFireSnapshot on the same thread re-enters the lock it already
                        // owns.
                        if (SituationalDataUpdated != null) SituationalDataUpdated(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Copies the event references into a new list under the lock. Callers can then enumerate
        /// without holding the lock, although the event objects themselves are still shared.
        /// </summary>
        public List<ThunderCloud.LiveComms.CommsPacket.AwesDirectFireEvent> GetDirectFireSnapshot()
        {
            var ret = new List<ThunderCloud.LiveComms.CommsPacket.AwesDirectFireEvent>();
            lock (DirectFireEngagements)
            {
                foreach (ThunderCloud.LiveComms.CommsPacket.AwesDirectFireEvent e in DirectFireEngagements.Data)
                {
                    ret.Add(e);
                }
            }
            return ret;
        }

        /// <summary>
        /// Matches by MissionId. Status 0 means delete: an existing obstacle is removed, and a new
        /// one with Status 0 is not added. Otherwise a new obstacle is added, or the existing
        /// instance is overwritten field by field.
        /// </summary>
        private void UpdateObstacle(Obstacle obstacle)
        {
            Obstacle o = null;
            var query = Obstacles.Data.Where((Obstacle ob) => ob.MissionId == obstacle.MissionId);
            // Only the first match is used if several obstacles share a MissionId.
            o = query.FirstOrDefault();
            if (o == null)
            {
                Console.WriteLine("Obstacle id {0} not found in collection", obstacle.MissionId);
                if (obstacle.Status != 0)
                {
                    Obstacles.Add(obstacle);
                }
            }
            else
            {
                if (obstacle.Status == 0)
                {
                    Console.WriteLine("Deleting Obstacle id {0}", obstacle.MissionId);
                    Obstacles.Remove(o);
                }
                else
                {
                    Console.WriteLine("Updating Obstacle id {0}", obstacle.MissionId);
                    // Fields are copied onto the stored instance rather than replacing it, so
                    // references held elsewhere stay valid. Visible is not copied, so a user's
                    // hide setting survives updates.
                    o.AreaType = obstacle.AreaType;
                    o.DisplayId = obstacle.DisplayId;
                    o.ForceColour = obstacle.ForceColour;
                    o.ForceName = obstacle.ForceName;
                    o.Lat = obstacle.Lat;
                    o.Lon = obstacle.Lon;
                    o.ObstacleType = obstacle.ObstacleType;
                    o.Orientation = obstacle.Orientation;
                    o.Status = obstacle.Status;
                    o.V1 = obstacle.V1;
                    o.V2 = obstacle.V2;
                    o.V3Lat = obstacle.V3Lat;
                    o.V3Lon = obstacle.V3Lon;
                    o.V4Lat = obstacle.V4Lat;
                    o.V4Lon = obstacle.V4Lon;
                    o.V5Lat = obstacle.V5Lat;
                    o.V5Lon = obstacle.V5Lon;
                    o.V6Lat = obstacle.V6Lat;
                    o.V6Lon = obstacle.V6Lon;
                    o.V7Lat = obstacle.V7Lat;
                    o.V7Lon = obstacle.V7Lon;
                }
            }
            if (SituationalDataUpdated != null) SituationalDataUpdated(this, EventArgs.Empty);
        }

        

        /// <summary>
        /// Matches by MissionId; Status 3 on an incoming element removes the stored one. Any other
        /// status overwrites the stored fields, and Filtered is left as it was.
        /// </summary>
        private void UpdateIndirectFire(IndirectFireElement fireElement)
        {
            IndirectFireElement ife = null;
            var query = IndirectFire.Data.Where((IndirectFireElement i) => i.MissionId == fireElement.MissionId);
            ife = query.FirstOrDefault();

            if (ife == null)
            {
                IndirectFire.Add(fireElement);
            }
            else
            {
                if (fireElement.Status == 3)
                {
                    IndirectFire.Remove(ife);
                }
                else
                {

                    Console.WriteLine(" Updating Indirect Fire {0}", ife.MissionId);
                    ife.AreaType = fireElement.AreaType;
                    ife.DisplayId = fireElement.DisplayId;
                    ife.ForceColour = fireElement.ForceColour;
                    ife.ForceName = fireElement.ForceName;
                    ife.Lat = fireElement.Lat;
                    ife.Lon = fireElement.Lon;
                    ife.Ordnance = fireElement.Ordnance;
                    ife.Orientation = fireElement.Orientation;
                    ife.Status = fireElement.Status;
                    ife.V1 = fireElement.V1;
                    ife.V2 = fireElement.V2;
                }
            }
            if (SituationalDataUpdated != null) SituationalDataUpdated(this, EventArgs.Empty);
        }

        /// <summary>
        /// Matches by CloudId, not by a mission id. Status 3 removes the stored mission; otherwise
        /// its fields are overwritten, and Visible is kept.
        /// </summary>
        private void UpdateNbcMission(NbcMission nbc)
        {
            NbcMission mission = null;
            var query = NbcMissions.Data.Where((NbcMission n) => n.CloudId == nbc.CloudId);
            mission = query.FirstOrDefault();

            if (mission == null)
            {
                NbcMissions.Add(nbc);
            }
            else
            {
                if (nbc.Status == 3)
                {
                    NbcMissions.Remove(mission);
                }
                else
                {
                    Console.WriteLine(" Updating NBC Mission {0}", mission.CloudId);
                    mission.Agent = nbc.Agent;
                    mission.Colour = nbc.Colour;
                    mission.ContourType = nbc.ContourType;
                    mission.Lat = nbc.Lat;
                    mission.Lon = nbc.Lon;
                    mission.Status = nbc.Status;
                    // Verticies is assigned from the incoming mission, replacing the stored value.
                    mission.Verticies = nbc.Verticies;
                }
            }
            if (SituationalDataUpdated != null) SituationalDataUpdated(this, EventArgs.Empty);
        }

        /// <summary>
        /// Appends every measure without looking for an existing one. In this class, control
        /// measures leave the collection only through DeleteControlMeasures or a Clear.
        /// </summary>
        private void UpdateControlMeasure(ControlMeasure measure)
        {
            ControlMeasures.Add(measure);
            if (SituationalDataUpdated != null) SituationalDataUpdated(this, EventArgs.Empty);
        }

        /// <summary>
        /// Matches by Id. A known plan only has its Name replaced; an unknown one is added.
        /// </summary>
        private void UpdatePlanName(PlanName planName)
        {
            PlanName p = null;

            var query = PlanNames.Data.Where((PlanName n) => n.Id == planName.Id);
            p = query.FirstOrDefault();


            if (p == null)
            {
                PlanNames.Add(planName);
            }
            else
            {
                Console.WriteLine("Updating Plan name {0} with {1}", planName.Id, planName.Name);
                p.Name = planName.Name;
            }
            if (SituationalDataUpdated != null) SituationalDataUpdated(this, EventArgs.Empty);
        }

        /// <summary>
        /// Removes one plan's control measures and its plan name, or everything when planId is 0.
        /// It raises SituationalDataUpdated once at the end either way.
        /// </summary>
        private void DeleteControlMeasures(int planId)
        {
            if (planId == 0)
            {
                ControlMeasures.Clear();
                PlanNames.Clear();
            }
            else
            {
                var query = ControlMeasures.Data.Where((ControlMeasure m) => m.PlanId == planId);
                // The matches are listed before removal so the query over Data is not enumerated
                // while items are removed.
                var toRemove = query.ToList();

                lock (ControlMeasures.Data)
                {
                    foreach (ControlMeasure m in toRemove)
                    {
                        ControlMeasures.Remove(m);
                    }
                }

                // The plan name whose Id equals planId is removed with the measures, if one
                // exists.
                var planQuery = PlanNames.Data.Where((PlanName p) => p.Id == planId);
                PlanName planName = planQuery.FirstOrDefault();
                if (planName != null) PlanNames.Remove(planName);
            }
            if (SituationalDataUpdated != null) SituationalDataUpdated(this, EventArgs.Empty);
        }

        /// <summary>
        /// Saves !Visible under each MissionId, so true means hidden; LoadObstacleFilters inverts
        /// it back. A duplicate MissionId makes Dictionary.Add throw, and the catch logs it and
        /// writes no file.
        /// </summary>
        public void SaveObstacleFilters()
        {
            // This line sits outside the try, but OrderBy is deferred, so the sort actually runs
            // inside the try at the foreach.
            var orderedList = Obstacles.Data.OrderBy(o => o.MissionId);

            try
            {
                var dict = new Dictionary<int, bool>();
                foreach (var o in orderedList)
                {
                    dict.Add(o.MissionId, !o.Visible);
                }
                OrbatManager.SerializeFilters(dict, "ObstacleFilters.xml");
            }
            catch (Exception ex)
            {
                Logging.Instance.LogError("Failed to extract Obstacle filter data", ex);
            }
        }

        /// <summary>
        /// Same scheme as obstacles: the key is CloudId and the stored value is !Visible, so true
        /// means hidden.
        /// </summary>
        public void SaveNbcFilters()
        {
            try
            {
                var orderedList = NbcMissions.Data.OrderBy(o => o.CloudId);
                var dict = new Dictionary<int, bool>();
                foreach (var o in orderedList)
                {
                    dict.Add(o.CloudId, !o.Visible);
                }
                OrbatManager.SerializeFilters(dict, "NbcFilters.xml");
            }
            catch (Exception ex)
            {
                Logging.Instance.LogError("Failed to extract NBC filter data", ex);
            }
        }

        /// <summary>
        /// Keys are built by GenerateUniqueId because control measures are appended without an id
        /// lookup. The Filtered flag is stored as is, without inversion.
        /// </summary>
        public void SaveControlMeasureFilters()
        {
            try
            {
                var orderedList = ControlMeasures.Data.OrderBy(o => o.PlanId);
                var dict = new Dictionary<int, bool>();
                foreach (var o in orderedList)
                {
                    dict.Add(o.GenerateUniqueId(), o.Filtered);
                }
                OrbatManager.SerializeFilters(dict, "ControlMeasureFilters.xml");
            }
            catch (Exception ex)
            {
                Logging.Instance.LogError("Failed to extract Control Measure filter data", ex);
            }
        }

        /// <summary>
        /// Keyed by MissionId, with Filtered stored as is.
        /// </summary>
        public void SaveIndirectFireFilters()
        {
            try
            {
                var orderedList = IndirectFire.Data.OrderBy(o => o.MissionId);
                var dict = new Dictionary<int, bool>();
                foreach (var o in orderedList)
                {
                    dict.Add(o.MissionId, o.Filtered);
                }
                OrbatManager.SerializeFilters(dict, "IndirectFireFilters.xml");
            }
            catch (Exception ex)
            {
                Logging.Instance.LogError("Failed to extract Indirect Fire filter data", ex);
            }
        }

        /// <summary>
        /// Applies saved values only to obstacles whose MissionId is in the file. Other obstacles
        /// keep their current Visible, and file entries with no matching obstacle are ignored.
        /// </summary>
        public void LoadObstacleFilters()
        {
            var dict = OrbatManager.DeserialiseFilters("ObstacleFilters.xml");
            var orderedList = Obstacles.Data.OrderBy(o => o.MissionId);
            foreach (var o in orderedList)
            {
                if (dict.ContainsKey(o.MissionId))
                {
                    o.Visible = !dict[o.MissionId];
                }
            }
        }

        /// <summary>
        /// GenerateUniqueId is recomputed here and must give the same value it gave when the
        /// filters were saved, or the saved flag is not found.
        /// </summary>
        public void LoadControlMeasureFilters()
        {
            var dict = OrbatManager.DeserialiseFilters("ControlMeasureFilters.xml");
            var orderedList = ControlMeasures.Data.OrderBy(o => o.PlanId);
            foreach (var o in orderedList)
            {
                int target = o.GenerateUniqueId();
                if (dict.ContainsKey(target))
                {
                    o.Filtered = dict[target];
                }
            }
        }

        /// <summary>
        /// Restores Filtered directly from the stored value for each MissionId present in the file.
        /// </summary>
        public void LoadIndirectFireFilters()
        {
            var dict = OrbatManager.DeserialiseFilters("IndirectFireFilters.xml");
            var orderedList = IndirectFire.Data.OrderBy(o => o.MissionId);
            foreach (var o in orderedList)
            {
                if (dict.ContainsKey(o.MissionId))
                {
                    o.Filtered = dict[o.MissionId];
                }
            }
        }

        /// <summary>
        /// Inverts the stored hidden flag back into Visible for each CloudId found in the file.
        /// </summary>
        public void LoadNbcFilters()
        {
            var dict = OrbatManager.DeserialiseFilters("NbcFilters.xml");
            var orderedList = NbcMissions.Data.OrderBy(o => o.CloudId);
            foreach (var o in orderedList)
            {
                if (dict.ContainsKey(o.CloudId))
                {
                    o.Visible = !dict[o.CloudId];
                }
            }
        }
    }

    

    /// <summary>
    /// Used to set object visibility
    /// </summary>
    public class FilterItem
    {
        /// <summary>
        /// Both fields are written as XML attributes of their element rather than as child
        /// elements.
        /// </summary>
        [XmlAttribute]
        public int Id;
        [XmlAttribute]
        public bool Value;
    }

    /// <summary>
    /// Wrapper for pitch map data
    /// </summary>
    [XmlRoot("PitchMaps")]
    [XmlInclude(typeof(PitchMap))]
    public class PitchMapList
    {
        /// <summary>
        /// Creates the collection up front, so PitchMaps is never null on a new instance, including
        /// one built by XmlSerializer before it reads the elements.
        /// </summary>
        public PitchMapList()
        {
            PitchMaps = new ObservableCollection<PitchMap>();
        }

        /// <summary>
        /// The items are wrapped in a PitchMapArray element inside the PitchMaps root. With no
        /// XmlArrayItem attribute, each item element takes the PitchMap type name.
        /// </summary>
        [XmlArray("PitchMapArray")]
        public ObservableCollection<PitchMap> PitchMaps { get; set; }
    }

  
}
