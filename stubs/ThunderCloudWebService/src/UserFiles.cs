// Stand-in for the ThunderCloud web service, which is not in the commit (stubs/ThunderCloudWebService):
// the users' files, which the client's document sync and shared routes go through.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Garvelin.ThunderCloud.DataAccess;
using Garvelin.ThunderCloud.General;
using Garvelin.ThunderCloud.Storage.StorageResolver;
using Garvelin.ThunderCloud.Storage.StorageResolver.StorageHandlers;
using Garvelin.ThunderCloud.Storage.Utilities;
using NLog;
using Client = Garvelin.Components.ThunderCloud.Client;

namespace ThunderCloudWebService
{
    /// <summary>
    /// The files of the categories in UserFileCategories (the client's filesets, each kept in the
    /// folder ServerLocation of the client's data folder): stored by 013's user files storage
    /// (StorageHandlerResolver.BuildResolver on the settings storageType, userfilepath and
    /// uploadSupportedExtensions) under its FilePathBuilder's keys, and registered in Garvelin2.db: a
    /// user's own files in UserFiles, those of a shared category in SharedUserFiles for the user's
    /// group, whose members all get them. A deleted file stays listed as deleted, and a
    /// renamed or moved one as deleted beside its copy (035's Copy), so that the other clients delete
    /// theirs on their next sync. A route sent to a user is kept as that user's file in LocalRoutes,
    /// where the client looks for a shared route (DocumentManager.CheckForNewRoute).
    /// </summary>
    public sealed class UserFiles
    {
        private const string RoutesCategory = "LocalRoutes";

        private readonly IStorageHandler _storage = StorageHandlerResolver.BuildResolver(LogManager.GetCurrentClassLogger()).ResolveUserFilesStorageHandler();
        private readonly FilePathBuilder _keys = new FilePathBuilder();

        public UserFiles(WebServer server)
        {
            ApiRequest.Map(server, "/UserFilesHandler.ashx", List);
            ApiRequest.Map(server, "/GetUserFile.ashx", Get);
            ApiRequest.Map(server, "/Upload.ashx", Upload);
            ApiRequest.Map(server, "/ShareFile.ashx", Share);
            ApiRequest.Map(server, "/DeleteFile2.ashx", Delete);
            ApiRequest.Map(server, "/RenameFile2.ashx", r => Relocate(r, r.Form["path"], r.Form["newfilename"]));
            ApiRequest.Map(server, "/MoveFile.ashx", r => Relocate(r, r.Form["destinationpath"], r.Form["filename"]));
            ApiRequest.Map(server, "/UploadRoute.ashx", UploadRoute);
        }

        private void List(ApiRequest r)
        {
            var group = r.SharingGroup();
            var category = r.Form["category"];
            var sharedRefUids = r.Db.SharedUserFiles.Where(f => !f.Deleted).Select(f => f.RefUid).ToList();
            var filesets = new List<Client.UserFileset>();
            foreach (var c in r.Db.UserFileCategories.ToList().Where(c => string.IsNullOrEmpty(category) || c.Name == category))
            {
                var files = !c.Shared
                    ? r.Db.UserFiles.Where(f => f.UserId == r.User.Id && f.CategoryId == c.Id).ToList().Select(f => new Client.UserFile
                    {
                        Uid = f.Uid, RefUid = f.RefUid, Name = f.Name, Path = f.Path, Updated = f.Updated, Size = f.Size, Md5 = f.MD5,
                        Deleted = f.Deleted, Shared = sharedRefUids.Contains(f.RefUid),
                    })
                    : group == null ? null : r.Db.SharedUserFiles.Where(f => f.GroupId == group.Id && f.CategoryId == c.Id).ToList().Select(f => new Client.UserFile
                    {
                        Uid = f.Uid, RefUid = f.RefUid, Name = f.Name, Updated = f.Updated, Size = f.Size, Md5 = f.MD5, Deleted = f.Deleted,
                        Shared = true, Originator = f.Originator, OriginatorName = f.OriginatorName, SharedDate = f.Shared,
                    });
                if (files != null)
                {
                    filesets.Add(new Client.UserFileset { Category = c.Name, RawDestination = c.ServerLocation, Files = files.ToList() });
                }
            }
            r.Reply(ApiRequest.Element(new Client.UserFilesets { GroupId = group?.Id ?? 0, GroupName = group?.Name, Filesets = filesets }, "root"));
        }

        private void Get(ApiRequest r)
        {
            var category = Category(r, r.Form["category"]);
            var row = Find(r, r.User.Id, category, r.Form["path"], r.Form["filename"]);
            if (row == null || row.Deleted)
            {
                WebServer.Reply(r.Context.Response, 404, "File not found", "text/plain");
                return;
            }
            WebServer.ReplyZipped(r.Context.Response, (string)row.Name, Read(r, category, r.Form["path"], row.Name), (DateTime)row.Updated);
        }

        private void Upload(ApiRequest r)
        {
            Store(r, r.User.Id, Category(r, r.Form["category"]), r.Form["path"], r.Form["filename"], ApiRequest.Unzip(r.Data).Bytes, UtcTime(r.Form["createdTime"]));
            r.Reply(new XElement("root"));
        }

        private void UploadRoute(ApiRequest r)
        {
            var owner = r.Db.Users.Find(int.Parse(r.Form["destinationuserid"]));
            if (owner == null)
            {
                WebServer.Reply(r.Context.Response, 404, "User not found", "text/plain");
                return;
            }
            var route = ApiRequest.Unzip(r.Data);
            Store(r, owner.Id, Category(r, RoutesCategory), string.Empty, route.Name, route.Bytes, UtcTime(r.Form["createdTime"]));
            r.Reply(new XElement("root"));
        }

        /// <summary>
        /// A copy of the user's file in the shared category of the same name with "Shared" before it
        /// (Documents: SharedDocuments), for the user's group.
        /// </summary>
        private void Share(ApiRequest r)
        {
            var category = Category(r, r.Form["category"]);
            var sharedCategory = Category(r, "Shared" + category?.Name);
            var file = Find(r, r.User.Id, category, r.Form["path"], r.Form["filename"]) as UserFile;
            if (file == null || file.Deleted || sharedCategory == null || r.SharingGroup() == null)
            {
                WebServer.Reply(r.Context.Response, 404, "File not found", "text/plain");
                return;
            }
            var shared = Find(r, r.User.Id, sharedCategory, string.Empty, file.Name);
            if (shared != null && !shared.Deleted)
            {
                r.Reply(new XElement("root", new XElement("error", "File already shared")));
                return;
            }
            Store(r, r.User.Id, sharedCategory, string.Empty, file.Name, Read(r, category, file.Path, file.Name), file.Updated).RefUid = file.RefUid;
            r.Db.SaveChanges();
            r.Reply(new XElement("root"));
        }

        private void Delete(ApiRequest r)
        {
            var category = Category(r, r.Form["category"]);
            var row = Find(r, r.User.Id, category, r.Form["path"], r.Form["filename"]);
            if (row != null && !row.Deleted)
            {
                row.Deleted = true;
                row.Updated = DateTime.UtcNow;
                r.Db.SaveChanges();
                _storage.DeleteFile(Key(r, r.User.Id, category, r.Form["path"], row.Name)).Wait();
            }
            r.ReplyZipped(new XElement("root"));
        }

        /// <summary>
        /// Renames or moves a file: its copy under the new path and name, and the file itself marked
        /// deleted.
        /// </summary>
        private void Relocate(ApiRequest r, string newPath, string newName)
        {
            var category = Category(r, r.Form["category"]);
            var row = Find(r, r.User.Id, category, r.Form["path"], r.Form["filename"]);
            if (row == null || row.Deleted)
            {
                WebServer.Reply(r.Context.Response, 404, "File not found", "text/plain");
                return;
            }
            string from = Key(r, r.User.Id, category, r.Form["path"], row.Name), to = Key(r, r.User.Id, category, newPath, newName);
            if (from != to)
            {
                var copy = row is UserFile file ? (dynamic)r.Db.UserFiles.Add(file.Copy()) : r.Db.SharedUserFiles.Add(((SharedUserFile)row).Copy());
                copy.Name = newName;
                if (copy is UserFile)
                {
                    copy.Path = Normalise(newPath);
                }
                _storage.MoveOrRenameFile(from, to).Wait();
                row.Deleted = true;
                row.Updated = DateTime.UtcNow;
                r.Db.SaveChanges();
            }
            r.ReplyZipped(new XElement("root"));
        }

        /// <summary>
        /// Writes the file to the storage and registers it (for its owner, or for the sender's group
        /// where the category is shared).
        /// </summary>
        private dynamic Store(ApiRequest r, int ownerId, UserFileCategory category, string path, string name, byte[] content, DateTime updated)
        {
            var written = _storage.WriteFile(Key(r, ownerId, category, path, name), content).Result;
            var row = Find(r, ownerId, category, path, name);
            if (row == null)
            {
                row = category.Shared
                    ? (dynamic)r.Db.SharedUserFiles.Add(new SharedUserFile { GroupId = r.SharingGroup().Id })
                    : r.Db.UserFiles.Add(new UserFile { UserId = ownerId, Path = Normalise(path) });
                row.Uid = Guid.NewGuid();
                row.RefUid = Guid.NewGuid();
                row.CategoryId = category.Id;
                row.Name = name;
            }
            row.MD5 = written.Md5;
            row.Size = written.Size;
            row.Updated = updated;
            row.Deleted = false;
            if (category.Shared)
            {
                row.Originator = r.User.Id;
                row.OriginatorName = r.User.UserName;
                row.Shared = DateTime.UtcNow;
            }
            r.Db.SaveChanges();
            return row;
        }

        /// <summary>
        /// The registered file (UserFile, or SharedUserFile in a shared category) of this path and
        /// name, one not deleted first, or null.
        /// </summary>
        private static dynamic Find(ApiRequest r, int ownerId, UserFileCategory category, string path, string name)
        {
            if (category == null)
            {
                return null;
            }
            if (category.Shared)
            {
                var groupId = r.SharingGroup()?.Id;
                return r.Db.SharedUserFiles.OrderBy(f => f.Deleted).FirstOrDefault(f => f.GroupId == groupId && f.CategoryId == category.Id && f.Name == name);
            }
            path = Normalise(path);
            return r.Db.UserFiles.OrderBy(f => f.Deleted).FirstOrDefault(f => f.UserId == ownerId && f.CategoryId == category.Id && f.Path == path && f.Name == name);
        }

        private byte[] Read(ApiRequest r, UserFileCategory category, string path, string name)
        {
            var content = new MemoryStream();
            using (var stream = _storage.ReadUserFileStream(Key(r, r.User.Id, category, path, name)).Result)
            {
                stream.CopyTo(content);
            }
            return content.ToArray();
        }

        private string Key(ApiRequest r, int ownerId, UserFileCategory category, string path, string name)
        {
            return _keys.BuildFileKey(ownerId, r.SharingGroup()?.Id, category, path ?? string.Empty, name);
        }

        private static UserFileCategory Category(ApiRequest r, string name)
        {
            return r.Db.UserFileCategories.FirstOrDefault(c => c.Name == name);
        }

        /// <summary>
        /// A path inside a category with forward slashes and none at either end ("" for none).
        /// </summary>
        private static string Normalise(string path)
        {
            return (path ?? string.Empty).Replace('\\', '/').Trim('/');
        }

        private static DateTime UtcTime(string time)
        {
            return DateTime.Parse(time, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
        }
    }
}
