
namespace Garvelin.ThunderCloud.DataAccess
{
    /// <summary>
    /// A user's membership of a supergroup, in one of its classes.
    /// </summary>
    public class SupergroupUser
    {
        public int Id { get; set; }
        public int UserId { get; set; }
        public int SupergroupId { get; set; }
        public int ClassId { get; set; }
    }
}
