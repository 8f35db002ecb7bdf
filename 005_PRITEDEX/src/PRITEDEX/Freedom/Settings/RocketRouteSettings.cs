/*
 * Stores account credentials plus flight-plan contact and alternate-airport fields in one shared
 * RocketRouteSettings.Current. It is loaded through SettingsBase.Load, or newly created when Load
 * returns null, and a load exception is logged and rethrown. Username and Password are not
 * serialized themselves. Each read decrypts and each write encrypts through SimpleEncyption, and
 * only the Encrypted properties hold the stored text.
 */
using System;
using System.Xml.Serialization;
using Garvelin.Common;
using Garvelin.Components.Common;
using PRITEDEX.Freedom.Domain;

namespace PRITEDEX.Freedom.Settings
{
    public class RocketRouteSettings : SettingsBase
    {
        #region Static Properties

        [NotNull]
        public static readonly RocketRouteSettings Current;

        #endregion

        #region Class Constructors

        static RocketRouteSettings()
        {
            try
            {
                Current = Load<RocketRouteSettings>() ?? new RocketRouteSettings();
            }
            catch (Exception ex)
            {
                Logging.Instance.LogError("Error loading settings", ex);
                throw;
            }
        }

        #endregion

        #region Instance Properties

        [ExcludeOption]
        public bool IsSetup
        {
            // Decrypts both values on every call. Returns true only when both decrypted strings
            // are non-null and non-empty.
            get { return !string.IsNullOrEmpty(Username) && !string.IsNullOrEmpty(Password); }
        }
       
        /// <summary>
        /// XmlIgnore leaves this out of XML serialization. The value actually lives in
        /// EncryptedUsername, which the setter overwrites on every assignment.
        /// </summary>
        [XmlIgnore]
        [Order(100)]
        public string Username
        {
            get { return Decrypt(EncryptedUsername); }
            set { EncryptedUsername = Encrypt(value); }
        }

        [Password]
        [XmlIgnore]
        [Order(200)]
        public string Password
        {
            get { return Decrypt(EncryptedPassword); }
            set { EncryptedPassword = Encrypt(value); }
        }

        /// <summary>
        /// Stored exactly as given, unlike the two credentials, which pass through Encrypt.
        /// </summary>
        public string AuthenticationKey { get; set; }

        public DateTime LastAuthenticationTime { get; set; }

        [ExcludeOption]
        public string EncryptedUsername { get; set; }
        
        [ExcludeOption]
        public string EncryptedPassword { get; set; }

        public string CaptainName { get; set; }
        
        public string ContactPhoneNumber { get; set; }
        
        public string AlternateIcao1 { get; set; }
        
        public string AlternateName1 { get; set; }
        
        public string AlternateLocation1 { get; set; }
        
        public string AlternateIcao2 { get; set; }
        
        public string AlternateName2 { get; set; }
        
        public string AlternateLocation2 { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Both credential properties share this one pair of calls. Decrypt must undo Encrypt for
        /// Username and Password to read back what was set.
        /// </summary>
        private string Encrypt(string str)
        {
            return SimpleEncyption.Encrypt(str);
        }

        private string Decrypt(string str)
        {
            return SimpleEncyption.Decrypt(str);
        }
        #endregion
    }
}
