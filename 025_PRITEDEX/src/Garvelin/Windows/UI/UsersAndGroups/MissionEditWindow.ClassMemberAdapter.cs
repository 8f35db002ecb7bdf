/*
 * Wraps an id, a name and an alias as an IClassMember, so supergroup members and shared users can
 * be handled the same way by the mission window. Each display property below falls back to Name
 * when Alias is null or empty.
 */
namespace Garvelin.Windows.UI.UsersAndGroups
{
    public partial class MissionEditWindow
    {
        private class ClassMemberAdapter : IClassMember
        {
            public int Id { get; }
            public string Name { get; }
            public string Alias { get; }

            /// <summary>
            /// Returns Alias when it is non-empty and Name otherwise. For example, an empty alias
            /// with name "jdoe" gives "jdoe".
            /// </summary>
            public string AliasOrUsername
            {
                get
                {
                    if (!string.IsNullOrEmpty(Alias))
                    {
                        return Alias;
                    }

                    return Name;
                }
            }

            /// <summary>
            /// Puts Name first with Alias in parentheses, so Name "ab" with Alias "cd" gives "ab
            /// (cd)". The next property swaps the order and gives "cd (ab)".
            /// </summary>
            public string FormattedNameWithAlias
            {
                get
                {
                    if (!string.IsNullOrEmpty(Alias))
                    {
                        return string.Format("{0} ({1})", Name, Alias);
                    }

                    return Name;
                }
            }

            public string FormattedAliasWithName
            {
                get
                {
                    if (!string.IsNullOrEmpty(Alias))
                    {
                        return string.Format("{0} ({1})", Alias, Name);
                    }

                    return Name;
                }
            }

            public ClassMemberAdapter(int id, string name, string alias)
            {
                Id = id;
                Name = name;
                Alias = alias;
            }
        }
    }
}
