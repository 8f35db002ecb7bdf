using Garvelin.ThunderCloud.General;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Garvelin.ThunderCloud.LiveComms
{
    /// <summary>
    /// Responsible for adding and removing clients as well as managing the groups
    /// for multi site collaboration. 
    /// </summary>
    public class ClientGroupManager
    {
        // Define a thread-safe collection for storing Client to Group mappings. 
        // Keeps track of which clients are in a group and the membership numbers.
        protected ConcurrentDictionary<SocketClient, int> _clientGroupDic;

        private Logger _log;
        public event EventHandler<EventArgs<int>> MembershipChanged;
        public event EventHandler<EventArgs<string>> StatusReported;

        /// <summary>
        /// Creates a new, empty group manager.
        /// </summary>
        /// <param name="log">The log object derived from the Logger class.</param>
        public ClientGroupManager(Logger log)
        {
            _clientGroupDic = new ConcurrentDictionary<SocketClient, int>();

            _log = log;
        }

        /// <summary>
        /// Clears the clients groups dictionary by removing all the clients. 
        /// </summary>
        public void Clear()
        {
            // Swapping in a new dictionary rather than clearing the old one means enumerations
            // already running on the old instance finish undisturbed. No membership event is
            // raised here, so subscribers keep the last count they saw.
            _clientGroupDic = new ConcurrentDictionary<SocketClient, int>();
        }

        /// <summary>
        /// Invokes the membership changed event that raises the current membership 
        /// as the groups client count.
        /// </summary>
        private void RaiseMembershipChanged()
        {
            // Notify subscribers of the current membership count:
            if (MembershipChanged != null)
            {
                // The count is of all clients across every group, not the clients of a single
                // group, so moving a client between groups reports an unchanged number.
                MembershipChanged(this, new EventArgs<int>(_clientGroupDic.Count));
            }
        }

        private void Report(string s)
        {
            if (StatusReported != null)
            {
                StatusReported(this, new EventArgs<string>(s));
            }
        }

        /// <summary>
        /// Use to change a clients association to a different group ID.
        /// </summary>
        /// <param name="client"></param>
        /// <param name="groupId"></param>
        public void UpdateClient(SocketClient client, int groupId)
        {
            // Update the current membership even if the client is closing, as it is deemed to have left the group.
            if (_clientGroupDic.ContainsKey(client))
            {
                // Make sure this socket is in the collection and change the group ID.
                _clientGroupDic[client] = groupId;

                // Notify subscribers of the current membership count:
                RaiseMembershipChanged();
            }
        }

        /// <summary>
        /// Adds a new client to the group and raises memberhsip changed event. 
        /// </summary>
        /// <param name="client"></param>
        /// <param name="groupId"></param>
        /// <returns></returns>
        public bool AddClient(SocketClient client, int groupId)
        {
            // TryAdd refuses a client that is already present, so an existing group is never
            // overwritten here; use UpdateClient to move a client.
            bool ok = _clientGroupDic.TryAdd(client, groupId);

            if (ok) { RaiseMembershipChanged(); }
            return ok;
        }

        /// <summary>
        /// Removes a client from the groups dictionary and raises the membership changed event.
        /// </summary>
        /// <param name="client"></param>
        /// <returns></returns>
        public bool RemoveClient(SocketClient client)
        {
            // A client that is already absent counts as removed, so callers get true and no event
            // is raised for it.
            if (!_clientGroupDic.ContainsKey(client))
            { return true; }

            int groupId;
            // Another thread may remove the same client after the check above, in which case
            // TryRemove fails and false is returned without an event.
            bool ok = _clientGroupDic.TryRemove(client, out groupId);

            if (ok) { RaiseMembershipChanged(); }

            return ok;
        }

        /// <summary>
        /// Checks to see if a client is a member of the group.
        /// </summary>
        /// <param name="client"></param>
        /// <param name="groupId"></param>
        /// <returns></returns>
        public bool IsClientInGroup(SocketClient client, int groupId)
        {
            bool inGroup = false;
            int groupIdResult;

            // A client that is not registered is reported as not in the group rather than causing
            // an error.
            if (_clientGroupDic.TryGetValue(client, out groupIdResult))
            {
                inGroup = (groupIdResult == groupId);
            }

            return inGroup;
        }

        /// <summary>
        /// Returns the Id number of the group that the socket client give belongs to if any.
        /// </summary>
        /// <param name="client"></param>
        /// <returns></returns>
        public int GetGroup(SocketClient client)
        {
            int groupIdResult;

            if (_clientGroupDic.TryGetValue(client, out groupIdResult))
            {
                return groupIdResult;
            }

            // -1 means the client is not registered, so group IDs of -1 cannot be told apart from
            // absence.
            return -1;
        }

        /// <summary>
        /// Return a simple list of SocketClients. 
        /// </summary>
        /// <returns></returns>
        public List<SocketClient> GetClients()
        {
            // The snapshot copy lets callers iterate while clients are added or removed
            // concurrently.
            return new List<SocketClient>(_clientGroupDic.Keys);
        }

        /// <summary>
        /// Return a dictionary of client user and group numbers.
        /// </summary>
        /// <returns></returns>
        public Dictionary<int, int> GetUserGroups()
        {
            Dictionary<int, int> userGroups = new Dictionary<int, int>();
            try
            {
                foreach (KeyValuePair<SocketClient, int> entry in _clientGroupDic)
                {
                    // Several sockets may share a UserId; only the first one met in enumeration
                    // order is kept, and that order is not defined, so the group reported for such
                    // a user may vary.
                    if (!userGroups.ContainsKey(entry.Key.UserId))
                    {
                        userGroups.Add(entry.Key.UserId, entry.Value);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is reported through StatusReported instead of being thrown, and the
                // partly filled dictionary is still returned.
                Report(ex.Message);
            }
            return userGroups;
        }

        /// <summary>
        /// Returns the number of Sockets/Clients in the Group. 
        /// </summary>
        /// <returns></returns>
        public int GetClientCount()
        {
            return _clientGroupDic.Count;
        }
    }
}
