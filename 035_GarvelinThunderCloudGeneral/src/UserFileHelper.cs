/*
 * Returns the first UserFile with the exact name, path and category, read without tracking, or
 * null when none matches; the Deleted flag is not checked.
 */
using Garvelin.ThunderCloud.DataAccess;
using System.Linq;

namespace Garvelin.ThunderCloud.General
{
    public static class UserFileHelper
    {
        public static UserFile GetUserFileReadOnly(Garvelin2Entities ae, string fileName, string filePath, int fileCategoryId)
        {
            return ae.UserFiles.AsNoTracking().FirstOrDefault(uf =>
                uf.Name == fileName &&
                uf.Path == filePath &&
                uf.CategoryId == fileCategoryId);
        }
    }
}
