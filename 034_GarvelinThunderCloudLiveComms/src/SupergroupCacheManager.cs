/*
 * Keeps an in-memory map from user id to that user's supergroup, class and level, loaded from the
 * database. It answers whether two users share a supergroup, or whether one is a level 1 or level
 * 2 subordinate of the other. BuildUserSupergroupsCache reloads the map for a list of users and
 * AddUser adds one more. The query methods read only the map, so a user who was never loaded
 * matches nobody.
 */
using Garvelin.ThunderCloud.DataAccess;
using Garvelin.ThunderCloud.General;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Garvelin.ThunderCloud.LiveComms
{
    public class SupergroupCacheManager
    {

        Logger _log;
                                                      // UserId       SGRP data
        protected ConcurrentDictionary<int, UserGroupClassData> _userSupergroup;
        public int Count => _userSupergroup.Count;



        public SupergroupCacheManager(Logger log)
        {
            _log = log;
            _userSupergroup = new ConcurrentDictionary<int, UserGroupClassData>();

        }

        public void Clear()
        {
            _userSupergroup = new ConcurrentDictionary<int, UserGroupClassData>();
        }


        public void BuildUserSupergroupsCache( List<int> userList)
        {
          
            using (Garvelin2Entities ae = new Garvelin2Entities())
            {
                // The map is emptied in place before reloading, so users missing from userList
                // drop out, and listed users with no SupergroupUsers row are simply not added.
                _userSupergroup.Clear();
                foreach (int userId in userList)
                {
                    AddUserGroupClassData(userId, ae);
                }
            }
            
        }

        /// <summary>
        /// Caches the supergroup/class/userlevel data for a new user
        /// </summary>
        /// <param name="userId"></param>
        public bool AddUser(int userId)
        {
            bool result = false;
            using (Garvelin2Entities ae = new Garvelin2Entities())
            {
               result =  AddUserGroupClassData( userId,  ae);
            }
            return result;
        }


        /// <summary>
        /// Looks up the user's first SupergroupUsers row; with none it adds nothing and returns
        /// false. A missing UserLevels row gives level 0, which neither subordinate rule accepts.
        /// TryAdd returns false and keeps the old entry when the user is already cached, so a
        /// changed group or level is not picked up until the cache is rebuilt.
        /// </summary>
        private bool AddUserGroupClassData(int userId, Garvelin2Entities ae )
        {
            bool result = false;
            var supergroupUser = ae.SupergroupUsers.Where(sg => sg.UserId == userId).FirstOrDefault();
            if (supergroupUser!=null)
            {
                int userLevel = 0;
                var levelRow = ae.UserLevels.Where(ul => ul.UserId == userId).FirstOrDefault();
                if (levelRow!=null)
                {
                    userLevel = levelRow.UserLevel1;
                }
                result = _userSupergroup.TryAdd(userId, new UserGroupClassData(userId, supergroupUser.ClassId, supergroupUser.SupergroupId, userLevel));
            }
            return result;
        }


        public bool UsersInSameSupergroup(int user1, int user2)
        {
            bool result = false;
            UserGroupClassData user1Group;
            UserGroupClassData user2Group;
            // Both users must be cached; passing the same id twice gives true when that user is
            // cached.
            if (_userSupergroup.TryGetValue(user1, out user1Group) && _userSupergroup.TryGetValue(user2, out user2Group))
            {
                if (user1Group.SupergroupId == user2Group.SupergroupId)
                {
                    result = true;
                }
            }
            return result;
        }

        public bool IsLevel1OrLevel2Subordinate(int userId1, int userId2)
        {
            // userId1 is the subordinate
            bool result = false;
            UserGroupClassData user1Group;
            UserGroupClassData user2Group;
            
            // Example: user 7 at level 2 in class 3 and user 9 in class 3, both in supergroup 5,
            // gives true, but with user 9 in class 4 it gives false. Level 1 needs only the same
            // supergroup, and any other level gives false. The same id twice always gives false.
            if (userId1 != userId2 && _userSupergroup.TryGetValue(userId1, out user1Group) && _userSupergroup.TryGetValue(userId2, out user2Group) )
            {
                if (user1Group.SupergroupId == user2Group.SupergroupId)
                { // in the same supergroup
                    if (user1Group.UserLevel == 1)
                    { // user1 is level 1 , to get level 1 message, so he is subordinate
                        result = true;
                    }
                    else if (user1Group.UserLevel == 2)
                    {
                        if (user1Group.ClassId == user2Group.ClassId)
                        { // user1 is level 2 and is in same class as user2, to get level 2 message his is a subordinate
                            result = true;
                        }
                    }
                }
            }
            return result;
        }




    }

    public class UserGroupClassData
    {
        public UserGroupClassData(int userId, int classId, int supergroupId, int userLevel)
        {
            UserId = userId;
            ClassId = classId;
            SupergroupId = supergroupId;
            UserLevel = userLevel;
        }

        public int UserId { get; set; }

        public int ClassId { get; set; }

        public int SupergroupId { get; set; }

        public int UserLevel { get; set; }
    }
}
