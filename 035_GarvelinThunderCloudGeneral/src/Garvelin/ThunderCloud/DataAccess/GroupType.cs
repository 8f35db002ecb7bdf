
namespace Garvelin.ThunderCloud.DataAccess
{
    /// <summary>
    /// The type of a group (2 location, 3 drawing, 4 annotation).
    /// </summary>
    public class GroupType
    {
        public int Id { get; set; }
    }
}
