using System;
using System.ComponentModel.DataAnnotations;

namespace Garvelin.ThunderCloud.DataAccess
{
    /// <summary>
    /// A file shared with a group, with the user who shared it (Originator) and when.
    /// </summary>
    public class SharedUserFile
    {
        [Key]
        public Guid Uid { get; set; }
        public Guid RefUid { get; set; }
        public int GroupId { get; set; }
        public int CategoryId { get; set; }
        public string Name { get; set; }
        public string MD5 { get; set; }
        public long Size { get; set; }
        public DateTime Updated { get; set; }
        public bool Deleted { get; set; }
        public int Originator { get; set; }
        public string OriginatorName { get; set; }
        public DateTime Shared { get; set; }
    }
}
