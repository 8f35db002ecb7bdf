/*
 * Holds a user's id, name and secure and tracker flags as settable properties, all filled by the
 * constructor.
 */
namespace Garvelin.ThunderCloud.LiveComms
{
    public class UserDetails
    {
        public int UserId { get; set; }

        public string Username { get; set; }

        public bool Secure { get; set; }
        public bool IsTracker { get; set; }


        public UserDetails(int id, string name, bool secure, bool tracker)
        {
            Username = name;
            UserId = id;
            Secure = secure;
            IsTracker = tracker;
        }

    }
}
