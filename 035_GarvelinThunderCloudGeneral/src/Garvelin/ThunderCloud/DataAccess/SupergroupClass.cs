using System;

namespace Garvelin.ThunderCloud.DataAccess
{
    /// <summary>
    /// A class (team) of a supergroup.
    /// </summary>
    public class SupergroupClass
    {
        public int Id { get; set; }
        public int SupergroupId { get; set; }
        public string ClassName { get; set; }
        public Guid Uid { get; set; }
    }
}
