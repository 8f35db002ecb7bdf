/*
 * Creates a new, unsaved SharedUserFile that takes every listed property from the source except
 * Uid, which gets a new Guid. RefUid is copied as it is and is not pointed at the source's Uid.
 */
using Garvelin.ThunderCloud.DataAccess;
using System;

namespace Garvelin.ThunderCloud.General
{
    public static class SharedUserFileExtension
    {
        public static SharedUserFile Copy(this SharedUserFile from)
        {
            return new SharedUserFile
            {
                CategoryId = from.CategoryId,
                Deleted = from.Deleted,
                GroupId = from.GroupId,
                MD5 = from.MD5,
                Name = from.Name,
                Originator = from.Originator,
                OriginatorName = from.OriginatorName,
                Shared = from.Shared,
                Size = from.Size,
                Updated = from.Updated,
                Uid = Guid.NewGuid(),
                RefUid = from.RefUid
            };
        }
    }
}
