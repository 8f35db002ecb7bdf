/*
 * Holds one supergroup read from XML: its members, missions, classes, mission folders, and the
 * links that place missions in folders. Folders form a tree through ParentId, where -1 marks a
 * class's root folder. The lookup methods walk that tree by repeated Folders searches.
 * IsMissionReadonly goes through FolderMissions to IsArchived and then to GetTopMissionFolder.
 * These methods need Folders and FolderMissions to be non-null, since nothing here creates them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace Garvelin.Components.ThunderCloud.Client
{
    public class Supergroup
    {
        [XmlAttribute("id")]
        public int Id { get; set; }
        [XmlAttribute("uid")]
        public string Uid { get; set; }
        [XmlAttribute("name")]
        public string Name { get; set; }
        [XmlArray("users"), XmlArrayItem("user")]
        public List<GroupMember> GroupMembers { get; set; }
        [XmlArray("missions"), XmlArrayItem("mission")]
        public List<SupergroupMission> Missions { get; set; }
        [XmlArray("classes"), XmlArrayItem("class")]
        public List<SupergroupClass> Classes { get; set; }
        [XmlArray("folders"), XmlArrayItem("folder")]
        public List<MissionFolder> Folders { get; set; }
        [XmlArray("foldermissions"), XmlArrayItem("foldermission")]
        public List<MissionFolderMission> FolderMissions { get; set; }

        /// <summary>
        /// Raised by Update after every call, including one that copies nothing.
        /// </summary>
        public event EventHandler GroupUpdated;

        /// <summary>
        /// Override current values with those passed in
        /// </summary>
        public void Update(Supergroup supergroup)
        {
            // The lists are assigned by reference, so this object then shares them with the
            // argument. Uid is not copied.
            if(supergroup != null)
            {
                Id = supergroup.Id;
                Name = supergroup.Name;
                GroupMembers = supergroup.GroupMembers;
                Missions = supergroup.Missions;
                Classes = supergroup.Classes;
                Folders = supergroup.Folders;
                FolderMissions = supergroup.FolderMissions;
            }

            // Fire an updated event
            if(GroupUpdated != null)
            {
                GroupUpdated(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Compares names ignoring case, so "Plans" and "plans" count as the same child.
        /// </summary>
        public bool ChildFolderExists(int parentFolderId, string folderName)
        {
            return Folders.Where(f => f.ParentId == parentFolderId && 
                String.Compare(f.Name, folderName, true) == 0).Any();
        }

        public MissionFolder GetRootFolder(int classId)
        {
            // Returns the first folder of the class with ParentId -1, or null when the class has
            // none.
            return Folders.Where(f => f.ClassId == classId && 
                f.ParentId == -1).FirstOrDefault();
        }

        /// <summary>
        /// Walks up the parent chain until it reaches the folder directly under the class root,
        /// which is the top-level folder holding folderId. When no root exists, the starting folder
        /// is returned unchanged. A broken parent link ends the walk with null.
        /// </summary>
        public MissionFolder GetTopMissionFolder(int folderId)
        {
            MissionFolder folder = Folders.Where(
                f => f.Id == folderId).FirstOrDefault();
            if(folder != null)
            {
                MissionFolder root = GetRootFolder(folder.ClassId);
                if(root != null)
                {
                    // When folderId is the root itself, its ParentId of -1 never equals root.Id.
                    // The loop then looks up a folder with Id -1 and usually ends with null.
                    while(folder != null && folder.ParentId != root.Id)
                    {
                        folder = Folders.Where(
                            f => f.Id == folder.ParentId).FirstOrDefault();
                    }
                }
            }
            return folder;
        }

        public bool IsArchived(int folderId)
        {
            bool archived = false;
            // Archive status is taken from the top-level folder only, so every folder below an
            // archive folder counts as archived.
            MissionFolder folder = GetTopMissionFolder(folderId);
            if(folder != null)
            {
                Console.WriteLine(String.Format("Checking {0} is archive {1}",
                    folder.Name, folder.IsArchive));
                archived = folder.IsArchive;
            }
            return archived;
        }

        public bool IsMissionReadonly(int missionId)
        {
            bool readOnly = false;
            // Only the first folder link for the mission is checked. A mission with no link is not
            // read-only.
            MissionFolderMission folderMission = FolderMissions.Where(
                fm => fm.MissionId == missionId).FirstOrDefault();
            if(folderMission != null)
            {
                readOnly = IsArchived(folderMission.MissionFolderId);
            }
            return readOnly;
        }

        /// <summary>
        /// Builds the path from the leaf upward by inserting at the front. For example, root(1) ←
        /// A(2) ← B(3) gives "B\", then "A\B\", then "\A\B\", because the root adds only a
        /// separator and not its name. A folderId of 0 or an unknown id gives an empty string.
        /// </summary>
        public string GetFolderPath(int folderId)
        {
            StringBuilder sb = new StringBuilder();
            if(folderId != 0)
            {
                MissionFolder folder = Folders.Where(
                    f => f.Id == folderId).FirstOrDefault();
                if(folder != null)
                {
                    // The walk stops at a folder with Id 0, or when no folder matches the parent
                    // id, which is the usual end after the root.
                    while(folder != null && folder.Id != 0)
                    {
                        sb.Insert(0, '\\');
                        if(folder.ParentId != -1)
                        {
                            sb.Insert(0, folder.Name);
                        }
                        folder = Folders.Where(
                            f => f.Id == folder.ParentId).FirstOrDefault();
                    }
                }
            }
            return sb.ToString();
        }
    }
}
