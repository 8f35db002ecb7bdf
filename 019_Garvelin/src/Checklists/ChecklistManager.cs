using System;
using System.Collections.Generic;
using System.IO;

using PRITEDEX.Freedom.Settings;

using Garvelin.Components.Common;
using Garvelin.Components.Common.Extensions;
using Garvelin.Common;
using Garvelin.IO;
using Garvelin.IO.Serialisation;

namespace Garvelin.Checklists
{
    /// <summary>
    /// Manages the lifetime of checklists.
    /// </summary>
    public class ChecklistManager
    {
        private readonly string _checklistDirectoryPath;

        private const string CHECKLIST_EXTENSION = ".checklist";
        public const string GlobalChecklistGroupName = "Universal";

        #region Construction

        /// <summary>
        /// Creates an instance of the <see cref="ChecklistManager"/> class with a default set of checklists
        /// </summary>
        /// <param name="checklistDirectoryPath">Path to checklist directory.</param>
        public ChecklistManager([NotNull] string checklistDirectoryPath)
        {
            // Creating the directory first lets the global-group check below run against an
            // existing root, and it also means a fresh install always gets the default universal
            // checklists.
            _checklistDirectoryPath = checklistDirectoryPath;

            //Create directory if it doesn't exist
            if (!Directory.Exists(_checklistDirectoryPath))
                Directory.CreateDirectory(_checklistDirectoryPath);

            //If none of the checklists are global, that means that there are no generic checklists.
            //So what we should do here is install all of the default checklists.
            if (GetChecklistPaths(GlobalChecklistGroupName).Length == 0)
                InstallDefaultUniversalChecklists();
        }

        #endregion

        #region File Paths

        /// <summary>
        /// Gets the path of a checklist with the given name and group
        /// </summary>
        /// <param name="groupName">The checklist's group</param>
        /// <param name="name">The checklist's name</param>
        /// <returns>The path of the checklist</returns>
        private string GetChecklistPath([NotNull] string groupName, [NotNull] string name)
        {
            // The name is passed through SafeFilename so a title can become a file name. Two
            // titles that map to the same safe name share one file, and saving either overwrites
            // the other.
            name = FileHelper.SafeFilename(name);
            return Path.Combine(GetChecklistGroupPath(groupName), name + CHECKLIST_EXTENSION);
        }

        /// <summary>
        /// Gets the path of a checklist with the given name and in the root of
        /// the checklist directory. No group
        /// </summary>
        /// <param name="name">The checklist's name</param>
        /// <returns>The path of the checklist</returns>
        private string GetChecklistPath([NotNull] string name)
        {
            name = FileHelper.SafeFilename(name);
            return Path.Combine(_checklistDirectoryPath, name + CHECKLIST_EXTENSION);
        }

        /// <summary>
        /// Gets the path of a checklist group.
        /// </summary>
        /// <param name="groupName">The checklist group</param>
        /// <returns>The path of the checklist group</returns>
        private string GetChecklistGroupPath([NotNull] string groupName)
        {
            // Group names are passed through SafeFilename here, and GetChecklistPaths(groupName)
            // uses this method, so both agree for every group name.
            groupName = FileHelper.SafeFilename(groupName);

            return Path.Combine(_checklistDirectoryPath, groupName);
        }

        #endregion

        #region Checklist I/O

        /// <summary>
        /// Gets a checklist
        /// </summary>
        /// <param name="groupName">The checklist's group</param>
        /// <param name="name">The checklist's name</param>
        /// <returns>The checklist    </returns>
        [CanBeNull]
        public Checklist GetChecklist([NotNull] string groupName, [NotNull] string name)
        {
            // Returns null when the group folder or the file is missing, or when deserialisation
            // yields null. Callers must handle null rather than catch an exception for these
            // cases.
            if (Directory.Exists(GetChecklistGroupPath(groupName)))
            {
                string checklistPath = GetChecklistPath(groupName, name);
                if (File.Exists(checklistPath))
                {
                    Checklist checklist = XmlSerialisationSupport.DeserialiseFromFile<Checklist>(checklistPath);

                    if (checklist == null)
                        return null;

                    //Remove empty checklist sections if we find any
                    checklist.RemoveEmptySections();

                    return checklist;
                }
            }

            return null;
        }

        /// <summary>
        /// Gets a checklist (Has no group)
        /// </summary>
        /// <param name="name">The checklist's name</param>
        /// <returns>The checklist</returns>
        [CanBeNull]
        public Checklist GetChecklist([NotNull] string name)
        {
            if (Directory.Exists((_checklistDirectoryPath)))
            {
                string checklistPath = GetChecklistPath(name);
                if (File.Exists(checklistPath))
                {
                    Checklist checklist = XmlSerialisationSupport.DeserialiseFromFile<Checklist>(checklistPath);

                    if (checklist == null)
                        return null;

                    //Remove empty checklist sections if we find any
                    checklist.RemoveEmptySections();

                    return checklist;
                }
            }

            return null;
        }

        /// <summary>
        /// Gets an array of Checklist objects given a group
        /// </summary>
        /// <param name="groupName">The group from which to fetch the checklists</param>
        /// <returns>An array of Checklist objects</returns>
        [NotNull]
        public Checklist[] GetChecklists([NotNull] string groupName)
        {
            // The names come from file names and are passed back through SafeFilename in
            // GetChecklist. A name that SafeFilename would change can be listed here and still
            // fail to load, and such a checklist is skipped without notice.
            var names = GetChecklistNames(groupName);
            var checklists = new List<Checklist>(names.Count);

            for (int index = 0; index < names.Count; index++)
            {
                var checklist = GetChecklist(groupName, names[index]);
                if (checklist != null)
                    checklists.Add(checklist);
            }

            var checklistsArray = checklists.ToArray();
            // Sorting uses subtraction of Order. This gives the right sign only while the
            // difference fits in an int. For example, Order values of int.MinValue and 1 would
            // overflow and sort the wrong way.
            Array.Sort(checklistsArray, (a, b) => a.Order - b.Order);

            return checklistsArray;
        }

        /// <summary>
        /// Gets an array of Checklist objects if they have no group
        /// </summary>
        /// <returns>An array of Checklist objects</returns>
        [NotNull]
        public Checklist[] GetChecklists()
        {
            var names = GetChecklistNames();
            List<Checklist> checklists = new List<Checklist>(names.Count);

            for (int index = 0; index < names.Count; index++)
            {
                Checklist checklist = GetChecklist(names[index]);
                if (checklist != null)
                    checklists.Add(checklist);
            }

            Checklist[] checklistsArray = checklists.ToArray();
            Array.Sort(checklistsArray, (a, b) => a.Order - b.Order);

            return checklistsArray;
        }

        /// <summary>
        /// Saves a checklist to the given group
        /// </summary>
        /// <param name="checklist">The checklist to save</param>
        /// <param name="groupName">The group to which the checklist should be saved</param>
        public void SaveChecklist([NotNull] Checklist checklist, [NotNull] string groupName)
        {
            string groupPath = GetChecklistGroupPath(groupName);
            if (!Directory.Exists(groupPath))
                Directory.CreateDirectory(groupPath);

            // The file name comes from Title, so renaming a checklist and saving it leaves the old
            // file in place as a second checklist.
            XmlSerialisationSupport.SerialiseToFile(checklist, GetChecklistPath(groupName, checklist.Title));
        }

        /// <summary>
        /// Saves a checklist in the Root dir.
        /// </summary>
        /// <param name="checklist">The checklist to save</param>
        public void SaveChecklist([NotNull] Checklist checklist)
        {
            XmlSerialisationSupport.SerialiseToFile(checklist, GetChecklistPath(checklist.Title));
        }

        /// <summary>
        /// Saves an enumerable collection of Checklist objects to the given group
        /// </summary>
        /// <param name="checklists">The checklists to save</param>
        /// <param name="groupName">The group to save the checklists to</param>
        public void SaveChecklists([NotNull] IEnumerable<Checklist> checklists, [NotNull] string groupName)
        {
            foreach (Checklist checklist in checklists)
                SaveChecklist(checklist, groupName);
        }

        #endregion

        #region Query functions

        /// <summary>
        /// Gets an array of strings containing all of the checklist group names in the Checklist Dir
        /// </summary>
        [NotNull]
        public string[] ChecklistGroups
        {
            get
            {
                //Get all directories in the checklist directory which hold checklists
                string[] checklistGroups = Directory.GetDirectories(_checklistDirectoryPath);

                return checklistGroups;
            }
        }

        /// <summary>
        /// Gets an array of paths containing the checklists in the checklist Directory.
        /// All the checklists that have no group
        /// </summary>
        /// <returns>An array of paths containing the checklists</returns>
        public string[] GetChecklistPaths()
        {
            if (!Directory.Exists(_checklistDirectoryPath))
                return new string[] { };

            return Directory.GetFiles(_checklistDirectoryPath, "*" + CHECKLIST_EXTENSION);
        }

        /// <summary>
        /// Gets an array of paths containing the checklists in the given group
        /// </summary>
        /// <param name="groupName">The group from which the checklists should be fetched</param>
        /// <returns>An array of paths containing the checklists</returns>
        [NotNull]
        public string[] GetChecklistPaths([NotNull] string groupName)
        {
            // The group folder comes from GetChecklistGroupPath, so groupName passes through
            // SafeFilename as it does when saving.
            string groupPath = GetChecklistGroupPath(groupName);
            if (!Directory.Exists(groupPath))
                return new string[] { };

            return Directory.GetFiles(groupPath, "*" + CHECKLIST_EXTENSION);
        }

        /// <summary>
        /// Gets a list containing the names of the checklists in the given group
        /// </summary>
        /// <param name="groupName">The group from which the checklists should be fetched</param>
        /// <returns>A list containing the names of the checklists</returns>
        [NotNull]
        public IList<string> GetChecklistNames([NotNull] string groupName)
        {
            return GetChecklistPaths(groupName).Convert(path => Path.GetFileNameWithoutExtension(path));
        }

        /// <summary>
        /// Gets a list containing the names of the checklists that have no group
        /// </summary>
        /// <returns>A list containing the names of the checklists</returns>
        [NotNull]
        public IList<string> GetChecklistNames()
        {
            return GetChecklistPaths().Convert(path => Path.GetFileNameWithoutExtension(path));
        }

        #endregion

        #region Deletions

        /// <summary>
        /// Deletes the checklist for the aircraft group with the given name
        /// </summary>
        /// <param name="groupName">The group to which the checklist belongs</param>
        /// <param name="checklist">The checklist to be deleted</param>
        public void DeleteChecklist([NotNull] string groupName, [NotNull] Checklist checklist)
        {
            // File.Delete does nothing when the file is absent, so deleting a checklist that was
            // never saved raises no error.
            File.Delete(GetChecklistPath(groupName, checklist.Title));
        }

        /// <summary>
        /// Deletes the checklist with the given name. No group
        /// </summary>
        /// <param name="checklist">The checklist to be deleted</param>
        public void DeleteChecklist([NotNull] Checklist checklist)
        {
            File.Delete(GetChecklistPath(checklist.Title));
        }

        #endregion

        #region Default settings

        /// <summary>
        /// Returns the path of the default checklists/universal
        /// </summary>
        private string DefaultChecklistsPath
        {
            get { return SystemSettings.Current.DefaultChecklistDirectory; }
        }

        private string DefaultUniversalChecklistsPath
        {
            get { return Path.Combine(DefaultChecklistsPath, GlobalChecklistGroupName); }
        }

        private string DefaultAircraftChecklistsPath
        {
            get { return Path.Combine(DefaultChecklistsPath, "Aircraft"); }
        }

        /// <summary>
        /// Installs the default group of checklists
        /// </summary>
        public void InstallDefaultUniversalChecklists()
        {
            InstallDefaultChecklists(DefaultUniversalChecklistsPath, GlobalChecklistGroupName);
        }

        /// <summary>
        /// Installs the default group of checklists for aircraft
        /// </summary>
        public void InstallDefaultAircraftChecklists(string groupName)
        {
            InstallDefaultChecklists(DefaultAircraftChecklistsPath, groupName);
        }

        /// <summary>
        /// Installs the default group of checklists
        /// </summary>
        public void InstallDefaultChecklists(string sourceDirectory, string destinationGroup)
        {
            //Make sure the default checklists exist
            if (!Directory.Exists((sourceDirectory)))
                return;

            // Only the top level of the source directory is copied, and only files ending in
            // ".checklist".
            string[] checklistChecklists = Directory.GetFiles(sourceDirectory, "*" + CHECKLIST_EXTENSION);
            string checklistDirectory = GetChecklistGroupPath(destinationGroup);

            //Create checklist directory if it does not already exist
            if (!Directory.Exists(checklistDirectory))
                Directory.CreateDirectory(checklistDirectory);

            // If the source directory is missing, the method returns earlier, so this message is
            // never logged in that case.
            Logging.Instance.LogInformation(string.Format("Creating default checklists for {0}", destinationGroup));

            //Copy checklists
            foreach (string file in checklistChecklists)
            {
                // File.Copy without overwrite throws if a file of that name already exists in the
                // group. That ends the loop, and later files are not copied.
                File.Copy(file, Path.Combine(checklistDirectory, Path.GetFileName(file)));
            }
        }

        #endregion
    }
}
