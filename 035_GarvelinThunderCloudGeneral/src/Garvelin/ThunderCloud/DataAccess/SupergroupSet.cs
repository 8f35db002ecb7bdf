using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Garvelin.ThunderCloud.DataAccess
{
    /// <summary>
    /// A supergroup set (mission): its location, drawing and annotation groups and its default
    /// class.
    /// </summary>
    public class SupergroupSet
    {
        public int Id { get; set; }
        public int SupergroupId { get; set; }
        public string Name { get; set; }
        public int LocationGroupId { get; set; }
        public int DrawingGroupId { get; set; }
        public int AnnotationGroupId { get; set; }
        public int DefaultClassId { get; set; }
        public Guid Uid { get; set; }
        public bool? Deleted { get; set; }

        /// <summary>
        /// Stored as UTC in CreatedDateUtc: the SQLite provider has no store type for
        /// DateTimeOffset.
        /// </summary>
        [NotMapped]
        public DateTimeOffset CreatedDate
        {
            get { return new DateTimeOffset(DateTime.SpecifyKind(CreatedDateUtc, DateTimeKind.Utc)); }
            set { CreatedDateUtc = value.UtcDateTime; }
        }

        [Column("CreatedDate")]
        public DateTime CreatedDateUtc { get; set; }
    }
}
