using Garvelin.ThunderCloud.DataAccess;
using System;
using System.Linq;
using System.Data.Entity;
using System.Configuration;
using System.IO;
using System.Globalization;

namespace Garvelin.ThunderCloud.General
{
    /// <summary>
    /// Static helpers that map users, groups and operations to storage paths under the
    /// "userfilepath" app setting and record files in the UserFiles and SharedUserFiles tables.
    /// </summary>
    public static class UploadHelper {
        /// <summary>
        /// Retrieves the user matching the supplied user name or email address
        /// </summary>
        /// <param name="usernameOrEmail"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public static User GetUser(string usernameOrEmail, string password)
        {
            using (Garvelin2Entities ae = new Garvelin2Entities())
            {
                // The first query already matches on either user name or email address, so the
                // second lookup below can only succeed if the first one failed for another reason.
                // The password argument is never checked here.
                User user = ae.Users.Where(u => u.UserName == usernameOrEmail || u.EmailAddress == usernameOrEmail).FirstOrDefault();
                if(user == null)
                {
                    user = ae.Users.Where(u => u.EmailAddress == usernameOrEmail).FirstOrDefault();
                }
                return user;
            }
        }

        /// <summary>
        /// Retrieve the serverside path where user files are to be stored.
        /// </summary>
        /// <param name="userId">User Id</param>
        /// <param name="category">Category</param>
        /// <returns>Suitable serverside directory path where user files may be placed.  Should not be used to store shared files.</returns>
        public static string GetUserFilesPath(int userId, string category = null)
        {
            string userPath = "";
            // A negative user id, an unset "userfilepath" setting or an unknown category all leave
            // the result as an empty string. A shared category with no share group gives null
            // instead, so callers must handle both.
            if (userId >= 0)
            {
                string basePath = ConfigurationManager.AppSettings["userfilepath"];
                if (!string.IsNullOrEmpty(basePath))
                {
                    // By default places user files in a directory within a directory named by their user ID.
                    if (string.IsNullOrEmpty(category))
                    {
                        userPath = Path.Combine(basePath, userId.ToString());
                    }
                    else
                    {
                        using (Garvelin2Entities ae = new Garvelin2Entities())
                        {
                            bool isShared = false;
                            // The "Shared:" prefix is matched ignoring case, and its seven
                            // characters are removed before the lookup. For example, "shared:Maps"
                            // looks up the category "Maps" with isShared set.
                            if (category.StartsWith("Shared:", true, CultureInfo.InvariantCulture))
                            {
                                isShared = true;
                                category = category.Substring(7);
                            }

                            UserFileCategory userFileCategory = ae.UserFileCategories.Where(ufc => ufc.Name == category).FirstOrDefault();
                            if (userFileCategory != null)
                            {
                                if (isShared)
                                {
                                    // Only the first group of type 3 that the user belongs to is
                                    // used. A user in several share groups always gets the same
                                    // one.
                                    Group g = SharedFileGroupFromUserId(ae, userId);
                                    if (g != null)
                                    {
                                        // Shared files are grouped by group id, not user id, for
                                        // example basePath/Shared/12/<ServerLocation>.
                                        userPath = Path.Combine(basePath, "Shared", g.Id.ToString(), userFileCategory.ServerLocation.Trim('/'));
                                    }
                                    else
                                    {
                                        userPath = null;
                                    }
                                }
                                else
                                {
                                    userPath = Path.Combine(basePath, userId.ToString(), userFileCategory.ServerLocation.Trim('/'));
                                }
                            }
                        }
                    }
                }
            }

            return userPath;
        }

        /// <summary>
        /// Retrieve the serverside file for the specified user file.  This is OS dependent.
        /// </summary>
        /// <param name="ae">DB context</param>
        /// <param name="userId">User Id</param>
        /// <param name="fileCat">File Category</param>
        /// <returns>Suitable serverside full file path.  If directory is not known then will contain only filename.</returns>
        public static string GetFilePath(Garvelin2Entities ae, int userId, UserFileCategory fileCat, string categoryPath = null)
        {
            string userPath = "";
            string basePath = ConfigurationManager.AppSettings["userfilepath"];
            // Returns an empty string when the setting or category is missing, and null when the
            // shared group cannot be found. Path.Combine is never called with a null relative
            // path.
            if (!string.IsNullOrEmpty(basePath) && fileCat != null)
            {
                var relpath = GetRelativeFilePath(ae, userId, fileCat, categoryPath);
                if (string.IsNullOrEmpty(relpath))
                {
                    userPath = null;
                }
                else
                {
                    userPath = Path.Combine(basePath, relpath);
                }
            }

            return userPath;
        }

        /// <summary>
        /// Retrieve the serverside file for the specified user file.
        /// </summary>
        /// <param name="ae">DB context</param>
        /// <param name="userId">User Id</param>
        /// <param name="fileCat">File Category</param>
        /// <returns>Suitable serverside file path.  If directory is not known then will contain only filename.</returns>
        public static string GetRelativeFilePath(Garvelin2Entities ae, int userId, UserFileCategory fileCat, string categoryPath = null)
        {
            string userPath = "";
            string basePath = ConfigurationManager.AppSettings["userfilepath"];
            if(!string.IsNullOrEmpty(basePath) && fileCat != null)
            {
                // For a shared category, categoryPath is ignored and the path is built from the
                // user's share group instead of the user id.
                if (fileCat.Shared)
                {
                    Group g = SharedFileGroupFromUserId(ae, userId);
                    if (g != null)
                    {
                        userPath = Path.Combine("Shared", g.Id.ToString(), fileCat.ServerLocation.Trim('/'));
                    }
                    else
                    {
                        userPath = null;
                    }
                }
                else
                {
                    if(string.IsNullOrEmpty(categoryPath))
                        userPath = Path.Combine(userId.ToString(), fileCat.ServerLocation.Trim('/'));
                    else
                        userPath = Path.Combine(userId.ToString(), fileCat.ServerLocation.Trim('/'), categoryPath);
                }
            }

            return userPath;
        }

        /// <summary>
        /// Retrieve a group where the supplied user is registered with a type of 3 (file signifying a share user group).
        /// </summary>
        /// <param name="ae">DB context</param>
        /// <param name="userId">User Id</param>
        /// <returns>Group if found, otherwise null</returns>
        public static Group SharedFileGroupFromUserId(Garvelin2Entities ae, int userId)
        {
            // A type id of 3 marks file-share groups. If the user belongs to several of them,
            // FirstOrDefault without an ordering returns whichever one the database returns first.
            return ae.GroupUsers.Where(gu => gu.UserId == userId && gu.Group.TypeId == 3).Select(gu => gu.Group).FirstOrDefault();
        }

        /// <summary>
        /// Same as SharedFileGroupFromUserId but avoid EF tracking mechanism.  Use where shared group changes are not likely to be needed.
        /// </summary>
        /// <param name="ae"></param>
        /// <param name="userId"></param>
        /// <returns></returns>
        public static Group SharedFileGroupFromUserIdNoTracking(Garvelin2Entities ae, int userId)
        {
            // Entities loaded with AsNoTracking are not change-tracked, so edits to the returned
            // group are not saved by SaveChanges on this context.
            return ae.GroupUsers.Where(gu => gu.UserId == userId && gu.Group.TypeId == 3).Select(gu => gu.Group).AsNoTracking().FirstOrDefault();
        }

        /// <summary>
        /// Retrieve the drawing group of the operation with the supplied operationId.
        /// Files in this group represent mission files for the operation, used during a mission.
        /// </summary>
        /// <param name="ae">DB context</param>
        /// <param name="operationId">operationId</param>
        /// <returns>Group if found, otherwise null</returns>
        public static Group SharedFileGroupFromOperationId(Garvelin2Entities ae, Guid operationId)
        {
            // Two queries: first the operation, then its drawing group by id. Returns null if
            // either one is missing.
            var drawingGroup = ae.SupergroupSets.FirstOrDefault(ss => ss.Uid == operationId);
            if (drawingGroup == null)
                return null;
            

            return ae.Groups.FirstOrDefault(g => g.Id == drawingGroup.DrawingGroupId);
        }

        /// <summary>
        /// Retrieve the associated operation for a user.
        /// </summary>
        /// <param name="ae">DB context</param>
        /// <param name="userId">UserId</param>
        /// <returns>Operation, else null</returns>
        public static SupergroupSet GetUserOperation(Garvelin2Entities ae, int userId)
        {
            return ae.SupergroupSetUsers.Where(ssu => ssu.UserId == userId).Select(s => s.SupergroupSet).FirstOrDefault();
        }

        /// <summary>
        /// Builds the drawing-group share path for a mission (SupergroupSet) id and returns the
        /// group id through shareGroupId. shareGroupId stays -1 and the result is null when the
        /// setting or the mission is missing.
        /// </summary>
        public static string SharedFilePathFromMissionId(Garvelin2Entities ae, int missionId, UserFileCategory fileCat, out int shareGroupId, string categoryPath=null)
        {
            string userPath = "";

            shareGroupId = -1;
            string basePath = ConfigurationManager.AppSettings["userfilepath"];
            if (string.IsNullOrEmpty(basePath))
                return null;

            var supergroup = ae.SupergroupSets.Where(su => su.Id == missionId).FirstOrDefault();
            if (supergroup == null)
                return null;

            shareGroupId = supergroup.DrawingGroupId;

            // Without a file category, files go to the "UserDocuments" directory.
            var categoryDir = fileCat == null ? "UserDocuments" : fileCat.ServerLocation.Trim('/');
            userPath = Path.Combine(basePath, "Shared", supergroup.DrawingGroupId.ToString(), categoryDir);

            if (!string.IsNullOrWhiteSpace(categoryPath))
            {
                userPath = Path.Combine(userPath, categoryPath);
            }

            return userPath;
        }

        /// <summary>
        /// Retrieve a group where the supplied user is registered with a type of 2 (file signifying a map traces user group).
        /// </summary>
        /// <param name="ae">DB context</param>
        /// <param name="userId">User Id</param>
        /// <returns>Group if found, otherwise null</returns>
        public static Group SharedLocationGroupFromUserId(Garvelin2Entities ae, int userId)
        {
            // A type id of 2 marks location-trace groups. The same first-match rule as for share
            // groups applies.
            return ae.GroupUsers.Where(gu => gu.UserId == userId && gu.Group.TypeId == 2).Select(gu => gu.Group).FirstOrDefault();
        }

        /// <summary>
        /// Retrieve the serverside path where shared group files are to be stored.
        /// </summary>
        /// <param name="groupId">Shared Group Identifier</param>
        /// <returns>Suitable serverside directory path where shared group files may be placed.</returns>
        public static string GetSharedFilesPath(int groupId)
        {
            string userPath = "";
            string basePath = ConfigurationManager.AppSettings["userfilepath"];
            if (!string.IsNullOrEmpty(basePath))
            {
                // Returns an empty string when the setting is missing. The caller then combines
                // that with a filename, giving a path relative to the working directory.
                userPath = Path.Combine(basePath, "Shared", groupId.ToString());
            }

            return userPath;
        }

        /// <summary>
        /// Retrieve the serverside path where shared group files are to be stored.
        /// </summary>
        /// <param name="groupId">Shared Group Identifier</param>
        /// <returns>Suitable serverside directory path where shared group files may be placed.</returns>
        public static string GetSharedFilesPath(int groupId, string category)
        {
            string userPath = "";
            string basePath = ConfigurationManager.AppSettings["userfilepath"];
            if (!string.IsNullOrEmpty(basePath))
            {
                userPath = Path.Combine(basePath, "Shared", groupId.ToString(), category);
            }

            return userPath;
        }

        /// <summary>
        /// Copies path/filename into the group share root, creating the directory and overwriting
        /// any existing file. Any failure is raised as a web event and returns false instead of
        /// throwing. The user argument is not used.
        /// </summary>
        public static bool CopyFileToGroupShare(User user, int groupId, string filename, string path)
        {
            bool ok = false;
            var sourceFile = Path.Combine(path, filename);
            string directory = GetSharedFilesPath(groupId);
            var destFile = Path.Combine(directory, filename);

            try
            {
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }
                File.Copy(sourceFile, destFile, true);
                ok = true;
            }
            catch (Exception ex)
            {
                string msg = string.Format("Group id: {0}, Filename: {1}, source path: {2}, dest path: {3}", groupId, filename, path, directory);
                var eventLog = new WebEvents.ExceptionEvent("Failed to copy file to share", null, 100100, ex, msg);
                eventLog.Raise();
            }
            return ok;
        }

        /// <summary>
        /// Same as the overload above, but copies into a category subdirectory of the share. A null
        /// category makes Path.Combine throw outside the try block.
        /// </summary>
        public static bool CopyFileToGroupShare(User user, int groupId, string category, string filename, string path)
        {
            bool ok = false;
            var sourceFile = Path.Combine(path, filename);
            string directory = GetSharedFilesPath(groupId, category);
            var destFile = Path.Combine(directory, filename);

            try
            {
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }
                File.Copy(sourceFile, destFile, true);
                ok = true;
            }
            catch (Exception ex)
            {
                string msg = string.Format("Group id: {0}, Filename: {1}, source path: {2}, dest path: {3}", groupId, filename, path, directory);
                var eventLog = new WebEvents.ExceptionEvent("Failed to copy file to share",  null, 100100, ex, msg);
                eventLog.Raise();
            }
            return ok;
        }


        /// <summary>
        /// Update/register a user file entry based on the supplied detail and user file.
        /// Make sure the user file exists before registering it here.
        /// </summary>
        /// <param name="ae">DB context</param>
        /// <param name="user">User entity</param>
        /// <param name="category">Category name</param>
        /// <param name="categoryPath">Relative sub path from category directory</param>
        /// <param name="fileName">Filename</param>
        /// <param name="path">Full file path to locate user files</param>
        /// <returns>True if entity added/updated else false</returns>
        public static bool RegisterFile(object caller, Garvelin2Entities ae, User user, string category, string categoryPath, string fileName, string path)
        {
            bool ok = false;

            // An unknown category name gives a catId of 0 (the int default) instead of failing.
            int catId = ae.UserFileCategories.Where(c => c.Name == category).Select(c => c.Id).FirstOrDefault();

            string filePath = Path.Combine(path, fileName);
            // The hash and file info are read before the transaction, so a missing file throws
            // here, outside the catch, and is not reported as a web event.
            string hash = Crypto.GetMD5Hash(filePath);
            FileInfo fi = new FileInfo(filePath);
            var lastUpdated = fi.LastWriteTimeUtc;
            long size = fi.Length;
            // Separators are normalised to "/" so that a stored path matches whichever separator
            // style the caller used. A null categoryPath is stored as an empty string.
            categoryPath = (categoryPath ?? string.Empty).Replace("\\", "/"); // Handle Windows versus posix file path notions in QA.

            using (DbContextTransaction dbTran = ae.Database.BeginTransaction())
            {
                try
                {
                    // A row whose Path is null counts as equal to an empty categoryPath, so older
                    // rows with null paths are updated instead of duplicated.
                    UserFile uf = ae.UserFiles.Where(f => f.UserId == user.Id && f.CategoryId == catId && ((f.Path ?? string.Empty).Replace("\\", "/") == categoryPath || f.Path == null && string.IsNullOrEmpty(categoryPath)) && f.Name == fileName).FirstOrDefault();
                    if (uf == null)
                    {
                        uf = new UserFile
                        {
                            UserId = user.Id,
                            CategoryId = catId,
                            Path = categoryPath,
                            Name = fileName,
                            MD5 = hash,
                            Size = size,
                            Updated = lastUpdated,
                            Uid = Guid.NewGuid()
                        };
                        ae.UserFiles.Add(uf);
                    }
                    else
                    {
                        uf.MD5 = hash;
                        uf.Size = size;
                        uf.Updated = lastUpdated;
                        // Re-registering a file clears any earlier soft delete.
                        uf.Deleted = false;
                    }
                    ae.SaveChanges();
                    dbTran.Commit();
                    ok = true;
                }
                catch (Exception e)
                {
                    dbTran.Rollback();
                    string msg = string.Format("User id: {0}, Category: {1}, Filename: {2}", user.Id, category, fileName );
                    var eventLog = new WebEvents.ExceptionEvent("Failed to update UserFiles",  caller, 100100, e, msg);
                    eventLog.Raise();
                }

            }

            return ok;
        }

        /// <summary>
        /// Update/register a user file entry based on the supplied detail and user file.
        /// </summary>
        /// <param name="ae">DB context</param>
        /// <param name="user">User entity</param>
        /// <param name="categoryId">Category Id</param>
        /// <param name="absoluteFilePath">File path to record</param>
        /// <param name="fileName">Filename</param>
        /// <returns>Uid of the entity added/updated, else null</returns>
        public static Guid? RegisterFileStorageAgnostic(
            object caller,
            Garvelin2Entities ae,
            User user,
            int? categoryId,
            string absoluteFilePath,
            string fileName,
            DateTime lastWriteTimeUtc,
            long fileSize,
            string md5Hash,
            Guid fileRefUid)
        {
            // The path is normalised to "/" separators so that it compares equal with the Replace
            // done in FindUserFile.
            absoluteFilePath = (absoluteFilePath ?? string.Empty).Replace("\\", "/");

            using (DbContextTransaction dbTran = ae.Database.BeginTransaction())
            {
                try
                {
                    // Looks up the row by categoryId ?? 0, the same value a new row stores, so a
                    // null category matches a row saved earlier.
                    UserFile uf = FindUserFile(ae, fileName, absoluteFilePath, user.Id, categoryId ?? 0);
                    if (uf == null)
                    {
                        uf = new UserFile
                        {
                            Uid = Guid.NewGuid()
                        };
                        ae.UserFiles.Add(uf);
                    }

                    // Every field is overwritten on both the insert and the update path, so an
                    // existing row takes on the new reference, hash and size.
                    uf.RefUid = fileRefUid;
                    uf.Name = fileName;
                    uf.Path = absoluteFilePath;
                    uf.MD5 = md5Hash;
                    uf.Size = fileSize;
                    uf.Updated = lastWriteTimeUtc;
                    uf.UserId = user.Id;
                    // A null category is stored as 0.
                    uf.CategoryId = categoryId ?? 0;
                    uf.Deleted = false;

                    ae.SaveChanges();
                    dbTran.Commit();
                    return uf.Uid;
                }
                catch (Exception e)
                {
                    dbTran.Rollback();
                    string msg = string.Format("User id: {0}, Category: {1}, Filename: {2}", user.Id, categoryId, fileName);
                    var eventLog = new WebEvents.ExceptionEvent("Failed to update UserFiles", caller, 100100, e, msg);
                    eventLog.Raise();
                    return null;
                }
            }
        }

        /// <summary>
        /// Inserts or updates the group's shared-file row, keyed only by file name and group.
        /// Re-sharing the same name replaces the earlier row's details and the originator.
        /// </summary>
        public static Guid? RegisterSharedFileStorageAgnostic(
            object caller,
            Garvelin2Entities ae,
            User user,
            Group group,
            int? categoryId,
            string fileName,
            DateTime lastWriteTimeUtc,
            long fileSize,
            string md5Hash,
            Guid fileRefUid)
        {
            using (DbContextTransaction dbTran = ae.Database.BeginTransaction())
            {
                try
                {
                    SharedUserFile uf = FindSharedUserFile(ae, fileName, group.Id);
                    if (uf == null)
                    {
                        uf = new SharedUserFile
                        {
                            Uid = Guid.NewGuid()
                        };
                        ae.SharedUserFiles.Add(uf);
                    }
                    uf.RefUid = fileRefUid;
                    uf.Name = fileName;
                    uf.MD5 = md5Hash;
                    uf.Size = fileSize;
                    uf.Updated = lastWriteTimeUtc;
                    uf.GroupId = group.Id;
                    uf.CategoryId = categoryId ?? 0;
                    // The share time is set to now on every call, including updates.
                    uf.Shared = DateTime.UtcNow;
                    uf.Originator = user.Id;            // Track the user who posted the shared file, useful for auditing.
                    uf.OriginatorName = user.UserName;
                    uf.Deleted = false;
                    ae.SaveChanges();
                    dbTran.Commit();
                    return uf.Uid;
                }
                catch (Exception e)
                {
                    dbTran.Rollback();
                    string msg = string.Format("User id: {0}, Category: {1}, Filename: {2}", user.Id, categoryId, fileName);
                    var eventLog = new WebEvents.ExceptionEvent("Failed to update SharedUserFiles", caller, 100100, e, msg);
                    eventLog.Raise();
                    return null;
                }
            }
        }

        private static UserFile FindUserFile(Garvelin2Entities ae, string fileName, string path, int userId, int? categoryId)
        {
            // Matches the path after separator normalisation, and treats a null stored Path as
            // equal to an empty path.
            return ae.UserFiles.Where(uf => uf.UserId == userId && uf.CategoryId == categoryId && uf.Name == fileName && ((uf.Path ?? string.Empty).Replace("\\", "/") == path || uf.Path == null && string.IsNullOrEmpty(path))).FirstOrDefault();
        }

        private static SharedUserFile FindSharedUserFile(Garvelin2Entities ae, string fileName, int groupId)
        {
            // Category is not part of the key, so files with the same name in different categories
            // of one group share a single row.
            return ae.SharedUserFiles.Where(uf => uf.GroupId == groupId && uf.Name == fileName).FirstOrDefault();
        }
    }
}
