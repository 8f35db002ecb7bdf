/*
 * Finds the first SharedUserFile matching name, group and category exactly, read without tracking,
 * or null when none matches; rows marked Deleted are not filtered out.
 */
using Garvelin.ThunderCloud.DataAccess;
using System.Linq;

namespace Garvelin.ThunderCloud.General
{
    public static class SharedUserFileHelper
    {
        public static SharedUserFile GetSharedUserFileReadOnly(Garvelin2Entities ae, string fileName, int groupId, int fileCategoryId)
        {
            return ae.SharedUserFiles.AsNoTracking().FirstOrDefault(uf => uf.Name == fileName &&
                uf.GroupId == groupId &&
                uf.CategoryId == fileCategoryId);
        }
    }
}
