using System;
using System.Runtime.Serialization;

namespace PRITEDEX.Freedom.Domain
{
    /// <summary>
    /// A Version in a form data contract serialization can carry: its four parts as data members.
    /// </summary>
    [DataContract]
    public class VersionSerializable
    {
        public VersionSerializable(Version version)
        {
            Major = version.Major;
            Minor = version.Minor;
            Build = version.Build;
            Revision = version.Revision;
        }

        [DataMember]
        public int Major { get; set; }

        [DataMember]
        public int Minor { get; set; }

        [DataMember]
        public int Build { get; set; }

        [DataMember]
        public int Revision { get; set; }
    }
}
