/*
 * Copies a UserFile into a new instance with the same listed fields, including Path and UserId,
 * but a fresh Uid from Guid.NewGuid; RefUid keeps the source's value.
 */
using Garvelin.ThunderCloud.DataAccess;
using System;

namespace Garvelin.ThunderCloud.General
{
    public static class UserFileExtension
    {
        public static UserFile Copy(this UserFile from)
        {
            return new UserFile
            {
                CategoryId = from.CategoryId,
                Deleted = from.Deleted,
                MD5 = from.MD5,
                Name = from.Name,
                Path = from.Path,
                Size = from.Size,
                Updated = from.Updated,
                UserId = from.UserId,
                Uid = Guid.NewGuid(),
                RefUid = from.RefUid
            };
        }
    }
}
