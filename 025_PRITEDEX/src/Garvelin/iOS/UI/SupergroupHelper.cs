/*
 * Static helpers over a Supergroup's missions, members and folders, plus a timeline display name
 * and two whiteboard server calls. Lookups scan the Missions, Folders and FolderMissions lists
 * directly, with no caching. Name comparisons ignore case. GetSupergroup is asynchronous: its
 * callback runs on a background dispatch and is called only when the response has no error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garvelin.Common;
using Garvelin.Components.ThunderCloud.Client;
using Garvelin.Core;
using Garvelin.IO;
using Garvelin.ThunderCloud.Client.Whiteboard;
using Garvelin.Threading;

namespace Garvelin.iOS.UI
{
	public class SupergroupHelper
	{
		/// <summary>
		/// Returns the first mission, in Missions order, whose GroupMembers contains userId, or
		/// null if none does. The found flag lets the inner break also end the outer loop.
		/// </summary>
		public static SupergroupMission GetMissionForUser(Supergroup supergroup, int userId) {
			SupergroupMission result = null;
			bool found = false;

			foreach (SupergroupMission mission in supergroup.Missions) {
				foreach (GroupMember member in mission.GroupMembers) {
					if (member.Id == userId) {
						result = mission;
						found = true;
						break;
					}
				}
				if (found) {
					break;
				}
			}

			return result;
		}

        /// <summary>
        /// Given a supergroup, returns a dictionary of users mapping to the mission they're joined to, used for the GroupsView of Airborne
        /// <para>
        /// If a user is in multiple missions, first one will be returned. Note this may break if members of the supergroup belong to more than one mission, but this is an invalid state.
        /// </para>
        /// </summary>
        /// <param name="supergroup"></param>
        /// <returns></returns>
        public static Dictionary<int, SupergroupMission> GetMissionsByUser(Supergroup supergroup)
		{
			var result = new Dictionary<int, SupergroupMission>();
			foreach (var mission in supergroup.Missions)
			{
				foreach (var user in mission.GroupMembers)
				{
					// Skipping ids already present keeps the first mission and avoids the
					// ArgumentException that Dictionary.Add throws on a duplicate key.
					if (!result.ContainsKey(user.Id))
					{
						result.Add(user.Id, mission);
					}
				}
			}

			return result;
		}

		public static string TimelineMemberName(GroupMember member, string unprotectedName)
		{
			var peer = PeerTracker.Instance.GetPeer(member.Id);
			// The unprotected name is used only when both the member and a known peer status
			// report the flag as inactive. Otherwise the alias is shown, or failing that the
			// numeric id, so a member with an empty Alias and Id 42 shows "42".
			if (!member.UserPiActive && peer != null && peer.PiStatusKnown && !peer.UserPiActive) {
				return unprotectedName;
			}

            if (!string.IsNullOrEmpty(member.Alias))
            {
                return member.Alias;
            }

            return member.Id.ToString();
		}

		public static void SendMessage(string message)
		{
			string alias = SettingsManager.ThunderCloudUsername;
			// The payload is "1," followed by the alias, "|~|" and the text, so alias "ab" and
			// message "hi" give "1,ab|~|hi". The current UTC tick count is sent with it.
			string serverString = string.Format("{0}{1}{2}{3}{4}", 1, ",", alias, "|~|", message);
			WhiteboardClient.Instance.SendTextMessage(DateTime.UtcNow.Ticks, serverString);
		}

		public static void GetSupergroup(int supergroupId, Action<Supergroup> supergroupAction)
		{
			var service = UIContext.Actx.GetService<IThunderCloudService>(false);
			service.GetSupergroupAsync(supergroupId, (response) =>
			{
				PlatformDispatch.DispatchAsync(PlatformDispatchPriority.Background, () =>
				{
					// On error the failure is only logged and supergroupAction is never invoked,
					// so callers get no callback on failure.
					if (string.IsNullOrEmpty(response.Error)) {
                        supergroupAction.Invoke(response.Supergroup);
                    } else {
						Logging.Instance.LogError("Garvelin.iOS.UI.SupergroupHelper.GetSupergroup " + response.Error);
					}
				});
			});
		}

		public static List<SupergroupMission> GetMissionsForClass(Supergroup supergroup, int classId)
		{
			// Selects missions whose DefaultClassId matches, sorted by Name; the result is an
			// empty list when none match.
			var missions = (from m in supergroup.Missions where m.DefaultClassId == classId orderby m.Name select m);
			var list = new List<SupergroupMission>();
			foreach (var mission in missions)
			{
				list.Add(mission);
			}
			return list;
		}

		/// <summary>
		/// Returns false when either id is unknown. Otherwise it looks through the missions linked
		/// to the folder by FolderMissions for a case-insensitive name match; if missionId itself
		/// is linked there, it matches its own name and the result is true.
		/// </summary>
		public static bool MissionNameExistsInFolder(Supergroup supergroup, int missionId, int folderId)
		{
			bool found = false;

			var mission = (from m in supergroup.Missions where m.Id == missionId select m).FirstOrDefault();
			if (mission == null) return false;

			var folder = (from f in supergroup.Folders where f.Id == folderId select f).FirstOrDefault();
			if (folder == null) return false;

			var missionFolderMissions = (from fm in supergroup.FolderMissions where fm.MissionFolderId == folderId select fm).ToList();
			foreach (var missionFolderMission in missionFolderMissions)
			{
				var existingMission =
					(from m in supergroup.Missions where m.Id == missionFolderMission.MissionId select m).FirstOrDefault();
				if (existingMission != null)
				{
					if (string.Compare(existingMission.Name, mission.Name, true) == 0)
					{
						found = true;
						break;
					}
				}
			}

			return found;
		}

		public static bool ChildFolderExists(Supergroup supergroup, int folderId, string folderName)
		{
			// Only direct children of folderId are checked, with names compared
			// case-insensitively.
			return (from f in supergroup.Folders where f.ParentId == folderId && string.Compare(f.Name, folderName, true) == 0 select f).Any();
		}

		public static bool IsValidFolderName(string folderName)
		{
			// A name is valid only when neither the Windows nor the S3 illegal-character pattern
			// matches.
			return !(RegexHelper.IllegalCharsWindows.IsMatch(folderName) || RegexHelper.IllegalCharsS3.IsMatch(folderName));
		}
	}
}
