/*
 * Holds an order of battle as a list of forces built from a comma-separated file. Load checks that
 * the header has 17 columns and parses each later row into an OrbatEntity. It creates each named
 * force the first time it is seen, with the given force type, and files players or groups into it.
 * Lookups then walk forces and their groups to find groups or players by id. A player row is
 * attached to its group only if that group's row came earlier, since OrbatForce.AddPlayer searches
 * only groups already added.
 */
using Garvelin.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Garvelin.Core
{
    public class Orbat
    {
        public IList<OrbatForce> Forces { get; private set; }
        public string Name { get; set; }

        public Orbat()
        {
            Forces = new List<OrbatForce>();
        }

        public Orbat(string name) : this()
        {
            Name = name;
        }

        public OrbatForce GetForce(string name)
        {
            return Forces.Where(f => f.Name == name).FirstOrDefault();
        }

        public void Clear()
        {
            // Replaces the list rather than emptying it, so a list obtained earlier from Forces
            // still holds the old forces.
            Forces = new List<OrbatForce>();
        }

        /// <summary>
        /// Returns true only when the header has 17 columns and every row parses. A row that fails
        /// is printed and skipped while the rest still load. An exception, for example from an
        /// empty file or an unreadable path, is logged and gives false.
        /// </summary>
        public bool Load(string filename, ForceType forceType)
        {
            bool success = false;
            try
            {
                var lines = System.IO.File.ReadAllLines(filename);
                var header = lines[0];
                var headers = header.Split(',');
                const int SPREADSHEET_COLUMNS = 17;
                var col = headers.Length;
                var valid = (col == SPREADSHEET_COLUMNS);

                if (valid)
                {
                    bool errors = false;
                    for (int i = 1; i < lines.Length; i++)
                    {
                        var e = new OrbatEntity();
                        if (e.ReadFromText(lines[i]))
                        {

                            var force = GetForce(e.Force);
                            if (force == null)
                            {
                                force = new OrbatForce(e.Force, forceType);
                                Forces.Add(force);
                            }
                            if (e.IsPlayer)
                            {
                                // Runs before AddPlayer builds the player from the same entity, so
                                // any change it makes to the entity is seen there.
                                OrbatManager.Instance.UpdateEntityDisId(e);
                                force.AddPlayer(e);
                            }
                            else
                            {
                                force.AddGroup(e);
                            }
                        }
                        else
                        {
                            Console.WriteLine("Error parsing line {0}", lines[i]);
                            errors = true;
                        }
                    }
                    success = !errors;
                }
            }
            catch (Exception e)
            {
                Logging.Instance.LogError("Orbat.Load()", e);
            }
            return success;
        }

        public OrbatPlayer GetPlayer(int id)
        {
            OrbatPlayer player = null;
            foreach( var f in Forces)
            {
                foreach(var g in f.Groups)
                {
                    // Uses each group's player table; the first match wins and both loops stop.
                    player = g.GetPlayer(id);
                    if( player != null)
                    {
                        break;
                    }
                }
                if(player != null )
                {
                    break;
                }
            }
            return player;
        }

        public OrbatGroup GetGroup(int id)
        {
            OrbatGroup group = null;
            foreach (var f in Forces)
            {
                group = f.Groups.Where(g => g.Id == id).FirstOrDefault();
                if (group != null)
                {
                    break;
                }
            }
            return group;
        }

        /// <summary>
        /// Matches on the numeric value of ForceType and returns the first force of that type, or
        /// null.
        /// </summary>
        public OrbatForce GetForce(byte forceType)
        {
            return Forces.Where(f => (int)f.Type == forceType).FirstOrDefault();
        }

        public List<OrbatGroup> GetGroups()
        {
            List<OrbatGroup> groups = new List<OrbatGroup>();
            foreach (var f in Forces)
            {
                foreach (var g in f.Groups)
                {
                    groups.Add(g);
                }
            }
            return groups;
        }

        public List<OrbatPlayer> GetPlayers()
        {
            List<OrbatPlayer> players = new List<OrbatPlayer>();
            var groups = GetGroups();
            foreach (var g in groups)
            {
                foreach (var p in g.Players)
                {
                    players.Add(p);
                }
            }
            return players;
        }
    }
}
