using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Garvelin.ThunderCloud.DataAccess
{
    /// <summary>
    /// A group of users; TypeId 2 is a location group, 3 a drawing group, 4 an annotation group.
    /// </summary>
    public class Group
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int TypeId { get; set; }
        public Guid Uid { get; set; }

        [ForeignKey("TypeId")]
        public virtual GroupType GroupType { get; set; }
    }
}
