/*
 * Keeps one shared session object for the whole process, created on the first read of Instance. It
 * stores the current user and the route being created or edited in a hashtable under string keys.
 */
using System.Collections;

namespace PRITEDEX.Freedom.Domain
{
    public class Session
    {
        #region Singleton

        /// <summary>
        /// Unique instance of session
        /// </summary>
        private static volatile Session _instance;
        private static object _lock = new object();

        #endregion

        #region Constants

        public const string USER = "USER";
        public const string ROUTE = "ROUTE";
        public const string AIRCRAFT = "AIRCRAFT";

        #endregion

        #region Constructeur

        private Session()
        {
            _session = new Hashtable();
        }

        #endregion

        #region Properties

        public static Session Instance
        {
            get
            {
                // The outer check skips the lock once the session exists. The inner check stops
                // two threads that both passed the outer check from each creating a session.
                // Because _instance is volatile, other threads see the reference once it is
                // published.
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new Session();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Utilisateur
        /// </summary>
        public User User
        {
            // The as cast returns null when nothing is stored under the key or when the stored
            // value is not a User, so callers must expect null.
            get { return _session[USER] as User; }
            set { _session[USER] = value; }
        }

        /// <summary>
        /// Route en cours de création ou d'édition
        /// </summary>
        public Garvelin.Components.Common.Route Route
        {
            get { return _session[ROUTE] as Garvelin.Components.Common.Route; }
            set { _session[ROUTE] = value; }
        }

        #endregion

        #region Fields

        /// <summary>
        /// Session
        /// </summary>
        private Hashtable _session;

        #endregion
    }
}
