using System;
using System.ComponentModel.DataAnnotations;

namespace Garvelin.ThunderCloud.DataAccess
{
    /// <summary>
    /// A file a user has uploaded; RefUid names the stored copy.
    /// </summary>
    public class UserFile
    {
        [Key]
        public Guid Uid { get; set; }
        public Guid RefUid { get; set; }
        public int UserId { get; set; }
        public int CategoryId { get; set; }
        public string Path { get; set; }
        public string Name { get; set; }
        public string MD5 { get; set; }
        public long Size { get; set; }
        public DateTime Updated { get; set; }
        public bool Deleted { get; set; }
    }
}
