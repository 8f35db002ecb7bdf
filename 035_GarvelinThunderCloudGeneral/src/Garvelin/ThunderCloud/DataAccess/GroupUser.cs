
namespace Garvelin.ThunderCloud.DataAccess
{
    /// <summary>
    /// A user's membership of a group.
    /// </summary>
    public class GroupUser
    {
        public int Id { get; set; }
        public int UserId { get; set; }
        public int GroupId { get; set; }

        public virtual Group Group { get; set; }
    }
}
