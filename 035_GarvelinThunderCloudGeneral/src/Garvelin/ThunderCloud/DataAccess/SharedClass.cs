
namespace Garvelin.ThunderCloud.DataAccess
{
    /// <summary>
    /// A class of one supergroup shared with another supergroup (ToSupergroupId).
    /// </summary>
    public class SharedClass
    {
        public int Id { get; set; }
        public int SupergroupId { get; set; }
        public int ToSupergroupId { get; set; }
        public int FromSupergroupClassId { get; set; }

        public virtual Supergroup Supergroup { get; set; }
    }
}
