
namespace Garvelin.ThunderCloud.DataAccess
{
    /// <summary>
    /// A user's level: 1 and 2 receive messages meant for subordinates.
    /// </summary>
    public class UserLevel
    {
        public int Id { get; set; }
        public int UserId { get; set; }
        public int UserLevel1 { get; set; }
    }
}
