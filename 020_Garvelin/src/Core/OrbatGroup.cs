/*
 * Represents one group in the order-of-battle tree, holding its players, its child groups and a
 * three-valued filter state kept consistent across the tree. Setting FilterState pushes the value
 * down to players and child groups, then asks the parent, found through OrbatManager by ParentId,
 * to recompute. Adding or removing players or children also recomputes and climbs upward the same
 * way. Filtered instead reads upward, reporting true if this group or any ancestor has been
 * marked. Players are held both in a list and in a dictionary keyed by PuId, each under its own
 * lock.
 */
using Garvelin.Common;
using System.Collections.Generic;
using System.Linq;

namespace Garvelin.Core
{
    public class OrbatGroup
    {
        public ushort Id { get; set; }
        public string Name { get; set; }

        public ForceType ForceType { get; set; }

        public int Colour { get; set; }
        public ushort ParentId { get; set; }
        public string Echelon { get; set; }
        public string Type { get; set; }
        public string ForceName { get; set; }
        public string Role { get; set; }

        public IList<OrbatGroup> ChildGroups { get; private set; }
        private bool _filtered = false;
        private TriState _filterState;


        /// <summary>
        /// Holds the same players as _players, keyed by PuId for GetPlayer. Both must be updated
        /// together.
        /// </summary>
        private Dictionary<int, OrbatPlayer> _playerDic;
        private IList<OrbatPlayer> _players;
        public IList<OrbatPlayer> Players
        {
            get
            {
                // Returns a copy made under the lock, so callers can enumerate it while other
                // threads add or remove players.
                lock(_players)
                {
                    return new List<OrbatPlayer>(_players);
                }
            }
        }

        public TriState PlayerFilterState { get; private set; }

        public TriState FilterState
        {
            get
            {
                return _filterState;
            }
            set
            {
                SetFilterState(value);
            }
        }

        public bool Filtered
        {
            get
            {
                return IsFiltered();
            }
            set
            {
                _filtered = value;
            }
        }

        public OrbatGroup()
        {
            ChildGroups = new List<OrbatGroup>();
            _players = new List<OrbatPlayer>();
            _playerDic = new Dictionary<int, OrbatPlayer>();
        }

        /// <summary>
        /// Indeterminate is only ever derived by UpdateFilterState and is never pushed down through
        /// here. A state equal to the current one stops the recursion.
        /// </summary>
        private void SetFilterState(TriState state)
        {
            if (state != _filterState && state != TriState.Indeterminate)
            {
                lock(_players)
                {
                    foreach (var p in _players)
                    {
                        p.Filtered = (state == TriState.True);
                    }
                }
                foreach (var g in ChildGroups)
                {
                    g.SetFilterState(state);
                }
                _filterState = state;

                // The parent is looked up by id each time rather than stored, so a group that
                // OrbatManager cannot find ends the upward update.
                var parent = OrbatManager.Instance.GetGroup(this.ParentId);
                if (parent != null)
                {
                    parent.UpdateFilterState();
                }
            }
        }

        /// <summary>
        /// Walks up by ParentId and returns true at the first group marked through the Filtered
        /// setter. Returns false once no parent is found.
        /// </summary>
        private bool IsFiltered()
        {
            if (_filtered)
            {
                return true;
            }
            var parent = OrbatManager.Instance.GetGroup(this.ParentId);
            if (parent != null)
            {
                return parent.IsFiltered();
            }
            return _filtered;
        }


        // static method to create a group from an ORBAT entity
        public static OrbatGroup FromEntity(OrbatEntity entity)
        {
            OrbatGroup group = null;
            if (entity != null)
            {
                if (!entity.IsPlayer)
                {
                    group = new OrbatGroup();
                    // The ushort casts keep only the low 16 bits, so 65537 becomes 1 and -1
                    // becomes 65535.
                    group.Id = (ushort)entity.GroupId;
                    group.Name = entity.GroupIdentifier;
                    group.Echelon = entity.Echelon;
                    group.Type = entity.Type;
                    group.ForceName = entity.Force;
                    group.Role = entity.GroupRole;
                    group.ParentId = (ushort)entity.GroupParentId;
                }
            }
            return group;
        }

        /// <summary>
        /// Children are matched by Id. A duplicate is printed and not added, and only an actual
        /// addition triggers UpdateFilterState.
        /// </summary>
        public void AddChild(OrbatGroup child)
        {
            bool found = false;
            foreach (var ch in this.ChildGroups)
            {
                if (ch.Id == child.Id)
                {
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                ChildGroups.Add(child);
                UpdateFilterState();
            }
            else
            {
                System.Console.WriteLine("Exists!");
            }
        }
        public void RemoveChild(ushort id)
        {
            OrbatGroup child = null;
            foreach (var ch in this.ChildGroups)
            {
                if (ch.Id == id)
                {
                    child = ch;
                    break;
                }
            }
            if (child != null)
            {
                ChildGroups.Remove(child);
                UpdateFilterState();
            }
        }
        /// <summary>
        /// Removes by PuId. The filter state is recomputed only if a player was found, and the
        /// dictionary entry is removed separately under its own lock.
        /// </summary>
        public void RemovePlayer(ushort id)
        {
            OrbatPlayer player = null;
            lock (_players)
            {
                foreach (var p in _players)
                {
                    if (p.PuId == id)
                    {
                        player = p;
                        break;
                    }
                }
                if (player != null)
                {
                    _players.Remove(player);
                    // This runs while _players is still locked. Monitor locks are re-entrant for
                    // the same thread, so the lock that UpdateFilterState takes on _players does
                    // not block.
                    UpdateFilterState();
                }
            }
            lock (_playerDic)
            {
                if (_playerDic.ContainsKey(id))
                {
                    _playerDic.Remove(id);
                }
            }            
        }


        /// <summary>
        /// Adds to the list and to the dictionary independently, each only if that PuId is absent,
        /// so an existing player with the same PuId is kept rather than replaced.
        /// </summary>
        public void AddPlayer(OrbatPlayer player)
        {
            OrbatPlayer existing = null;
            lock (_players)
            {
                foreach (var p in _players)
                {
                    if (p.PuId == player.PuId)
                    {
                        existing = p;
                        break;
                    }
                }
                if (existing == null)
                {
                    _players.Add(player);
                    UpdateFilterState();
                }
            }
            lock (_playerDic)
            {
                if (!_playerDic.ContainsKey(player.PuId))
                {
                    _playerDic.Add(player.PuId, player);
                }
            }
        }

        public OrbatPlayer GetPlayer(int id)
        {
            OrbatPlayer player = null;
            lock (_playerDic)
            {
                if (_playerDic.ContainsKey(id))
                {
                    player = _playerDic[id];
                }
            }
            return player;
        }

        /// <summary>
        /// True or False when all players and all children agree, else Indeterminate. With no
        /// players, the children alone decide; with neither, the result is False.
        /// </summary>
        public void UpdateFilterState()
        {
            // state starts as True only to mean "no mix found yet", and it is replaced by filtered
            // at the end. Example: players filtered false and false plus one child in True give
            // filtered False; the child differs, so the result is Indeterminate. With no players
            // and two children in True, filtered takes the first child's True and the result is
            // True.
            var state = TriState.True;
            bool filterState = false;
            var first = true;
            lock (_players)
            {
                foreach (var p in _players)
                {
                    if (first)
                    {
                        filterState = p.Filtered;
                        first = false;
                        continue;
                    }
                    if (p.Filtered != filterState)
                    {
                        state = TriState.Indeterminate;
                        break;
                    }
                }
            }
            TriState filtered = (filterState == true) ? TriState.True : TriState.False;
            if (first && ChildGroups.Count > 0)
            {
                filtered = ChildGroups[0].FilterState;
            }
            if (state != TriState.Indeterminate)
            {
                foreach (var ch in ChildGroups)
                {
                    if (ch.FilterState != filtered)
                    {
                        state = TriState.Indeterminate;
                        break;
                    }
                }
            }
            if (state != TriState.Indeterminate)
            {
                state = filtered;
            }
            _filterState = state;

            // Recomputation climbs one level per recursive call, up to the topmost group
            // OrbatManager can find.
            var parent = OrbatManager.Instance.GetGroup(this.ParentId);
            if (parent != null)
            {
                parent.UpdateFilterState();
            }
        }

        /// <summary>
        /// Lower-cases the name but not the search text, so an upper-case letter in search never
        /// matches a name. With debug info on, the numeric id also matches as a substring; for
        /// example, "12" matches group 3120.
        /// </summary>
        public bool IsSearchMatch(string search)
        {
            bool match = ((this.Name != null) ? this.Name.ToLower().IndexOf(search) >= 0 : false);
            if (SettingsManager.ShowOrbatDebugInfo)
            {
                match |= this.Id.ToString().IndexOf(search) >= 0;
            }
            return match;
        }
    }


}
