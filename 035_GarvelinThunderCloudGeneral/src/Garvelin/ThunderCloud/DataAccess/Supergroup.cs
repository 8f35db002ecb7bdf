using System.Collections.Generic;

namespace Garvelin.ThunderCloud.DataAccess
{
    /// <summary>
    /// A supergroup (organisation) holding classes, missions and users.
    /// </summary>
    public class Supergroup
    {
        public Supergroup()
        {
            SupergroupUsers = new HashSet<SupergroupUser>();
        }

        public int Id { get; set; }

        public virtual ICollection<SupergroupUser> SupergroupUsers { get; set; }
    }
}
