
namespace Garvelin.ThunderCloud.DataAccess
{
    /// <summary>
    /// A category of user files and where on the server its files are kept.
    /// </summary>
    public class UserFileCategory
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string ServerLocation { get; set; }
        public bool Shared { get; set; }
    }
}
