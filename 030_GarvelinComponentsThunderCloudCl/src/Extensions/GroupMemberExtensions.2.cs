/*
 * Builds display strings for a group member, falling back to the plain name whenever the alias is
 * null or empty.
 */
namespace Garvelin.Components.ThunderCloud.Client.Extensions
{
	public static class GroupMemberExtensions
    {
        public static string GetAliasOrUsername(this GroupMember groupMember)
        {
            if (string.IsNullOrEmpty(groupMember.Alias))
            {
                return groupMember.Name;
            }
            else
            {
                return groupMember.Alias;
            }
        }

        /// <summary>
        /// With name X and alias Y this returns "X (Y)"; with no alias it returns just X.
        /// </summary>
        public static string GetFormattedNameWithAlias(this GroupMember groupMember)
        {
            if (string.IsNullOrEmpty(groupMember.Alias))
            {
                return groupMember.Name;
            }
            else
            {
                return groupMember.Name + " (" + groupMember.Alias + ")";
            }
        }

        /// <summary>
        /// Reverses the order used by GetFormattedNameWithAlias: name X with alias Y gives "Y (X)",
        /// and no alias gives X.
        /// </summary>
        public static string FormattedAliasWithName(this GroupMember groupMember)
        {
            if (string.IsNullOrEmpty(groupMember.Alias))
            {
                return groupMember.Name;
            }
            else
            {
                return groupMember.Alias + " (" + groupMember.Name + ")";
            }
        }
    }
}
