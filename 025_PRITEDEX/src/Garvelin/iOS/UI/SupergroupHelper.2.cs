/*
 * Static helpers that work on an already loaded Supergroup: finding a user's mission, listing
 * missions for a class, and checking mission and folder names within folders. GetSupergroup
 * fetches a Supergroup through the ThunderCloud service and passes it to a caller's callback on
 * the UI dispatch queue, while SendMessage posts a formatted text to the whiteboard. The helpers
 * keep no state, so they can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation;
using UIKit;
using Garvelin.Common;
using Garvelin.Components.ThunderCloud.Client;
using Garvelin.Components.Common;
using Garvelin.Core;
using Garvelin.ThunderCloud.Client.Whiteboard;
using Garvelin.Threading;
using Garvelin.IO;

namespace Garvelin.iOS.UI
{
    public class SupergroupHelper
    {
        /// <summary>
        /// Returns the first mission, in Missions order, whose GroupMembers contains userId, or
        /// null if no mission has that member.
        /// </summary>
        public static SupergroupMission GetMissionForUser(Supergroup supergroup, int userId)
        {
            SupergroupMission mission = null;
            bool userFound = false;

            foreach (SupergroupMission m in supergroup.Missions)
            {
                foreach (GroupMember member in m.GroupMembers)
                {
                    if (member.Id == userId)
                    {
                        mission = m;
                        userFound = true;
                        break;
                    }
                }

                // The inner break only leaves the member loop, so this flag stops the outer loop
                // on the first match.
                if (userFound)
                {
                    break;
                }
            }

            return mission;
        }

        public static void SendMessage(string message)
        {
            string callsign = SettingsManager.ThunderCloudUsername;
            // Produces "1,<callsign>|~|<message>"; for example, callsign "Alpha" and message "hi"
            // give "1,Alpha|~|hi".
            var sentMessage = string.Format("{0},{1}{2}{3}", 1, callsign, "|~|", message);
            WhiteboardClient.Instance.SendTextMessage(DateTime.UtcNow.Ticks, sentMessage);
        }

        public static void GetSupergroup(int supergroupId, Action<Supergroup> supergroupAction)
        {
            var tcService = Common.UIContext.Actx.GetService<IThunderCloudService>();

            // Get Supergroup
            tcService.GetSupergroupAsync(supergroupId, material =>
            {
				// The callback is moved to UI priority before the caller's action runs.
				PlatformDispatch.DispatchAsync(PlatformDispatchPriority.UIPriority, () =>
				{
					// On a non-empty Error the action is never called and the error is only
					// logged, so callers get no callback on failure.
					if (string.IsNullOrEmpty(material.Error))
					{
						supergroupAction(material.Supergroup);
					}
					else
					{
						Logging.Instance.LogError("Garvelin.iOS.UI.SupergroupHelper.GetSupergroup " + material.Error);
					}
                });
            });
        }

        public static List<SupergroupMission> GetMissionsForClass(Supergroup supergroup, int classId)
        {
            // Keeps only missions whose DefaultClassId matches, sorted by Name; the result is an
            // empty list when none match.
            var classMissions = from m in supergroup.Missions where m.DefaultClassId == classId orderby m.Name select m;

            var capabilityMissions = new List<SupergroupMission>();

            foreach (var m in classMissions)
            {
                capabilityMissions.Add(m);
            }

            return capabilityMissions;
        }

        public static bool MissionNameExistsInFolder(Supergroup supergroup, int missionId, int folderId)
        {

            bool existingMissionNameFoundInCurrentFolder = false;

            var mission = (from m in supergroup.Missions where m.Id == missionId select m).FirstOrDefault();
            var folder = (from f in supergroup.Folders where f.Id == folderId select f).FirstOrDefault();

            // If either id is not found, the method returns false without looking at
            // FolderMissions.
            if (mission != null && folder != null)
            {
                var folderMissions = (from fm in supergroup.FolderMissions where fm.MissionFolderId == folderId select fm).ToList();

                foreach (var folderMission in folderMissions)
                {
                    var existingMissionNameInCurrentFolder = (from m in supergroup.Missions where m.Id == folderMission.MissionId select m).FirstOrDefault();

                    // Names are compared ignoring case, and the mission itself matches if it is
                    // already linked to this folder.
                    if (existingMissionNameInCurrentFolder != null && String.Compare(existingMissionNameInCurrentFolder.Name, mission.Name, true) == 0)
                    {
                        existingMissionNameFoundInCurrentFolder = true;
                        break;
                    }
                }
            }

            return existingMissionNameFoundInCurrentFolder;
        }

        public static bool ChildFolderExists(Supergroup supergroup, int folderId, string folderName)
        {
            // Looks only at direct children of folderId, with names compared ignoring case.
            return (from f in supergroup.Folders where f.ParentId == folderId && String.Compare(f.Name, folderName, true) == 0 select f).Any();
        }

        public static bool IsValidFolderName(string folderName)
        {
            // A name is valid only if it matches neither illegal-character pattern.
            return !RegexHelper.IllegalCharsWindows.IsMatch(folderName) &&
                   !RegexHelper.IllegalCharsS3.IsMatch(folderName);
        }
    }
}
