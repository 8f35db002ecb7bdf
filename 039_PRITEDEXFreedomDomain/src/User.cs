/*
 * Holds one user's fields exactly as passed to the constructor; every property has a private
 * setter, so nothing outside the class changes them after construction.
 */
namespace PRITEDEX.Freedom.Domain
{
    /// <summary>
    /// The user record of the combined store (one row of its User table).
    /// </summary>
    public class User
    {
        /// <summary>
        /// Arguments are stored without checks, so null strings or a null IV come through as null
        /// properties.
        /// </summary>
        public User(int id, string email, string telephone, bool loggedIn, string language, string firstName, string lastName, string registrationKey, byte[] iv, bool syncRequired, string password)
        {
            Id = id;
            Email = email;
            Telephone = telephone;
            LoggedIn = loggedIn;
            Language = language;
            FirstName = firstName;
            LastName = lastName;
            RegistrationKey = registrationKey;
            IV = iv;
            SyncRequired = syncRequired;
            Password = password;
        }

        public int Id { get; private set; }
        public string Email { get; private set; }
        public string Telephone { get; private set; }
        public bool LoggedIn { get; private set; }
        public string Language { get; private set; }
        public string FirstName { get; private set; }
        public string LastName { get; private set; }
        public string RegistrationKey { get; private set; }
        /// <summary>
        /// The array passed in is the one kept, not a copy, so changing the caller's array changes
        /// the contents of this property.
        /// </summary>
        public byte[] IV { get; private set; }
        public bool SyncRequired { get; private set; }
        public string Password { get; private set; }
    }
}
