
namespace Garvelin.ThunderCloud.DataAccess
{
    /// <summary>
    /// Site-wide settings: Auth1 holds the encrypted licence expiry, Auth2 the encrypted user limit.
    /// </summary>
    public class WebsiteSetting
    {
        public int Id { get; set; }
        public string Auth1 { get; set; }
        public string Auth2 { get; set; }
    }
}
