using System.ComponentModel.DataAnnotations.Schema;

namespace Garvelin.ThunderCloud.DataAccess
{
    /// <summary>
    /// A user's membership of a supergroup set (mission).
    /// </summary>
    public class SupergroupSetUser
    {
        public int Id { get; set; }
        public int UserId { get; set; }
        public int SetId { get; set; }

        [ForeignKey("SetId")]
        public virtual SupergroupSet SupergroupSet { get; set; }
    }
}
