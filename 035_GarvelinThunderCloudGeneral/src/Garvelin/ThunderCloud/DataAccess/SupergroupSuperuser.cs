
namespace Garvelin.ThunderCloud.DataAccess
{
    /// <summary>
    /// A user who administers a supergroup.
    /// </summary>
    public class SupergroupSuperuser
    {
        public int Id { get; set; }
        public int UserId { get; set; }
        public int SupergroupId { get; set; }
    }
}
