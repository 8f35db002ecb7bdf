namespace Garvelin.Components.ThunderCloud.Client.Extensions
{
    public static class GroupMemberExtensions
    {
        public const string ProtectedIdentityName = "Protected user";

        /// <summary>
        /// Return the full username or alias depending on whether user PI is active or not.
        /// If user PI is active:
        /// If alias is valid, return alias
        /// If alias is not valid, return "Protected user"
        /// If user PI is not active:
        /// Return the provided username
        /// </summary>
        /// <param name="groupMember"></param>
        public static string GetDisplayUsername(this GroupMember groupMember)
        {
            return GetDisplayUsername(groupMember.Name, groupMember.Alias, groupMember.UserPiActive);
        }

        /// <summary>
        /// Return the full username or alias depending on whether user PI is active or not.
        /// If user PI is active:
        /// If alias is valid, return alias
        /// If alias is not valid, return "Protected user"
        /// If user PI is not active:
        /// Return the provided username
        /// </summary>
        public static string GetDisplayUsername(string username, string alias, bool userPiActive)
        {
            // With PI inactive, the username is returned exactly as given, even if it is null or
            // empty, and the alias is ignored.
            if (!userPiActive)
            {
                return username;
            }

            if (!string.IsNullOrEmpty(alias))
            {
                return alias;
            }

            return ProtectedIdentityName;
        }

        /// <summary>
        /// Return the alias if it is valid, else return the full username depending on whether user PI is active or not.
        /// </summary>
        /// <param name="groupMember"></param>
        public static string GetAliasOrUsername(this GroupMember groupMember)
        {
            // A non-empty alias wins whatever the PI state. Otherwise the result is Name when PI
            // is off, or "Protected user" when PI is on.
            return string.IsNullOrEmpty(groupMember.Alias) ? groupMember.GetDisplayUsername() : groupMember.Alias;
        }

        /// <summary>
        /// Return the full username and alias in a format friendly for display, or just display protected username
        /// if user PI is active and alias is not specified.
        /// </summary>
        /// <param name="groupMember"></param>
        public static string GetFormattedNameWithAlias(this GroupMember groupMember)
        {
            // With PI active the real Name never appears, and only the alias or "Protected user"
            // is returned. With PI off and Alias "Ace", the result is "Name (Ace)".
            if (groupMember.UserPiActive || string.IsNullOrEmpty(groupMember.Alias))
            {
                return groupMember.GetDisplayUsername();
            }
            return $"{groupMember.Name} ({groupMember.Alias})";
        }

        /// <summary>
        /// Return an alias and username in a friendly format for display, or just display protected username
        /// if user PI is active and alias is not specified.
        /// </summary>
        /// <param name="groupMember"></param>
        public static string FormattedAliasWithName(this GroupMember groupMember)
        {
            // Same rules as GetFormattedNameWithAlias with the order swapped. With PI off and
            // Alias "Ace", the result is "Ace (Name)".
            if (groupMember.UserPiActive || string.IsNullOrEmpty(groupMember.Alias))
            {
                return groupMember.GetDisplayUsername();
            }

            return $"{groupMember.Alias} ({groupMember.Name})";
        }
    }
}
