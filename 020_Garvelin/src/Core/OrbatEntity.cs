/*
 * Holds one row of an order-of-battle file as strings plus two integer ids, filled by ReadFromText
 * from a 17-field comma-separated line. Kind decides whether the row is a player or a group, and
 * Orbat.Load routes the row on that basis.
 */
using System;

namespace Garvelin.Core
{
    public class OrbatEntity
    {
        public string Force { get; set; }
        public string Kind { get; set; } // P(layer) or G(roup)

        /// <summary>
        /// The match is exact and case-sensitive, so any other Kind value, including a lower-case
        /// p, counts as a group.
        /// </summary>
        public bool IsPlayer => Kind == "P";

        public string GroupIdentifier { get; set; }
        public string GroupCallsign { get; set; }
        /// <summary>
        /// Not filled by ReadFromText.
        /// </summary>
        public string GroupKind { get; set; }
        public string GroupInd { get; set; }
        public string GroupRole { get; set; }
        public string Echelon { get; set; }
        public string Type { get; set; }
        public string ParentGroup { get; set; }
        public string PlayerId { get; set; }
        /// <summary>
        /// Not filled by ReadFromText; it is set from outside.
        /// </summary>
        public int PlayerDisId { get; set; }
        public string PlayerName { get; set; }
        public string PlayerCallsign { get; set; }
        public string PlayerInd { get; set; }
        public string PlatformName { get; set; }
        public string PlayerRole { get; set; }
        public int GroupId { get; set; }        
        public int GroupParentId { get; set; }

        public System.Collections.Generic.IList<OrbatEntity> ChildEntities { get; private set; }
        public OrbatEntity()
        {
            ChildEntities = new System.Collections.Generic.List<OrbatEntity>();        
        }

        public bool ReadFromText(string txt)
        {
            // This is a plain split, so a field that contains a comma changes the count and the
            // line is rejected.
            var sl = txt.Split(',');
            if (sl.Length != 17)
            {
                Console.WriteLine("invalid number of elements");
                return false;
            }
            bool errors = false;
            Force = sl[0];
            Kind = sl[1];
            GroupIdentifier = sl[2];
            GroupCallsign = sl[3];
            GroupInd = sl[4];
            GroupRole = sl[5];
            Echelon = sl[6];
            Type = sl[7];
            ParentGroup = sl[8];
            PlayerId = sl[9];
            PlayerName = sl[10];
            PlayerCallsign = sl[11];
            PlayerInd = sl[12];
            PlatformName = sl[13];
            PlayerRole = sl[14];
            // Both id fields are parsed even after the first one fails, so each bad field is
            // reported. The string fields are already assigned when false is returned.
            int groupId;
            if (int.TryParse(sl[15], out groupId))
            {
                GroupId = groupId;
            }
            else
            {
                Console.WriteLine("invalid Group Id number");
                errors = true;
            }
            int grpParentId;
            if (int.TryParse(sl[16], out grpParentId))
            {
                GroupParentId = grpParentId;
            }
            else
            {
                Console.WriteLine("invalid GroupParent Id number");
                errors = true;
            }
            return !errors;
        }
    }
}
