/*
 * Serializable subscription record with a name and a start-to-expiry window. Its validity is
 * checked against the local clock.
 */
using System;
using System.Runtime.Serialization;
namespace PRITEDEX.Freedom.Domain {
    [DataContract]
    public class Subscription : ISubscription {
        string _name;
        DateTime _expiry;
        DateTime _start;
        private bool _isValid;

        public Subscription(string name, DateTime start, DateTime expiry) {
            _name = name;
            _start = start;
            _expiry = expiry;
            _isValid = Start <= DateTime.Now && Expiry >= DateTime.Now;
        }


        [DataMember]
        public string Name {
            get { return _name; }
            set { _name = value; }
        }

        [DataMember]
        public DateTime Start {
            get { return _start; }
            set { _start = value; }
        }

        [DataMember]
        public DateTime Expiry {
            get { return _expiry; }
            set { _expiry = value; }
        }

        [DataMember]
        public bool Valid {
            get {
                // Recomputed on every read and inclusive at both ends. Any value given to the
                // setter, or set during deserialization, is replaced by the current result the
                // next time Valid is read.
                _isValid = Start <= DateTime.Now && Expiry >= DateTime.Now;
                return _isValid;
            }
            set { _isValid = value; }
        }
    }
}
