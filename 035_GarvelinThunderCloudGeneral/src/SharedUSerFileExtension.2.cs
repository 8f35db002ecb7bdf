/*
 * Adds a Copy extension method that builds a new SharedUserFile from ten properties of the source.
 * Any property not named in the initializer keeps its default value in the copy.
 */
using System.Linq;
using Garvelin.ThunderCloud.DataAccess;

namespace Garvelin.ThunderCloud.General
{
    public static class SharedUSerFileExtension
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
            };
        }
    }
}
