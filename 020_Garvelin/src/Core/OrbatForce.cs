/*
 * Holds one force's groups and players, built from parsed rows. Each group is added once per Id
 * and given the force's type. Each player is added once per DisId to the force's own list and is
 * also attached to its parent group if that group is already present. The GetChildren overloads
 * and GetPlayers rebuild the hierarchy from ParentId on every call rather than storing links.
 */
using System.Collections.Generic;
using System.Linq;

namespace Garvelin.Core
{
    public class OrbatForce
    {
        public IList<OrbatPlayer> Players { get; private set; }
        public IList<OrbatGroup> Groups { get; private set; }

        public string Name { get; set; }
        public ForceType Type { get; set; }

        public OrbatForce(string name, ForceType type) : this()
        {
            Name = name;
            Type = type;
        }

        public OrbatForce()
        {
            Players = new List<OrbatPlayer>();
            Groups = new List<OrbatGroup>();
        }


        public void AddPlayer(OrbatEntity entity)
        {
            if (entity.IsPlayer)
            {
                var player = OrbatPlayer.FromEntity(entity);
                // The force list is checked by DisId, whereas OrbatGroup.AddPlayer checks PuId. A
                // player skipped here as a duplicate is still passed on to the group.
                if(Players.Where(p => p.DisId == player.DisId).Any() == false)
                {
                    Players.Add(player);
                }
                // find group that this belong to
                OrbatGroup group = Groups
                    .Where(g => g.Id == player.ParentId)
                    .FirstOrDefault();
                if (group != null)
                {
                    group.AddPlayer(player);
                }
                else
                {
                    System.Console.WriteLine("No parent group found for player {0} parent {1}", player.Id, player.ParentId);
                }
            }
        }

        public void AddGroup(OrbatEntity entity)
        {
            if (!entity.IsPlayer)
            {
                var group = OrbatGroup.FromEntity(entity);
                // Add the force type
                group.ForceType = this.Type;
                AddGroup(group);
            }
        }

        public void AddGroup(OrbatGroup group)
        {
            // A later row with an existing group Id is dropped, so the first row for each id wins.
            if (!Groups.Where(g => g.Id == group.Id).Any())
            {
                Groups.Add(group);
            }
        }

        public IList<OrbatGroup> GetChildren(int parentId)
        {
            return Groups.Where(g => g.ParentId == parentId).ToList();
        }

        /// <summary>
        /// The force's top groups: those whose parent is no group of the force.
        /// </summary>
        public IList<OrbatGroup> GetChildren()
        {
            // A group whose ParentId equals its own Id counts as a top group, because p != g
            // excludes it from matching itself.
            return Groups.Where(g => !Groups.Any(p => p.Id == g.ParentId && p != g)).ToList();
        }

        public IList<OrbatPlayer> GetPlayers(int parentId)
        {
            return Players.Where(p => p.ParentId == parentId).ToList();
        }

        /// <summary>
        /// Collects players through the groups, so unlike Players it leaves out players whose
        /// parent group was missing when they were added.
        /// </summary>
        public IList<OrbatPlayer> GetAllPlayers()
        {
            var allPlayers = new List<OrbatPlayer>();
            foreach (var grp in Groups)
            {
                foreach (var p in grp.Players)
                {
                    allPlayers.Add(p);
                }
            }
            return allPlayers;
        }
    }
}
