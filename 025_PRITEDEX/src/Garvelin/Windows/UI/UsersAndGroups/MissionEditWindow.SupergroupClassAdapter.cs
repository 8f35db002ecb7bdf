/*
 * Presents one class of the local supergroup as an ISupergroupClass with IsShared false. It keeps
 * a reference to the supergroup so that Members can be drawn from the supergroup's member list.
 */
using System.Collections.Generic;
using System.Linq;
using Garvelin.Components.ThunderCloud.Client;

namespace Garvelin.Windows.UI.UsersAndGroups
{
    public partial class MissionEditWindow
    {
        private class SupergroupClassAdapter : ISupergroupClass
        {
            private readonly Supergroup _supergroup;

            public int Id { get; }
            public int SupergroupId { get; }
            public string Name { get; }
            public string SupergroupName { get; }
            public string Description { get; }

            public bool IsShared { get; }

            /// <summary>
            /// Members is recomputed on every enumeration by filtering the supergroup's current
            /// GroupMembers to those whose ClassId equals this class Id. A member list later set on
            /// the same supergroup object shows up here without rebuilding the adapter.
            /// </summary>
            public IEnumerable<IClassMember> Members
            {
                get
                {
                    return _supergroup.GroupMembers
                        .Where(member => member.ClassId == Id)
                        .Select(ToClassMember);
                }
            }

            public SupergroupClassAdapter(Supergroup supergroup, SupergroupClass @class)
            {
                _supergroup = supergroup;
                Id = @class.Id;
                SupergroupId = supergroup.Id;
                Name = @class.Name;
                SupergroupName = supergroup.Name;
                IsShared = false;
            }

            private IClassMember ToClassMember(GroupMember member)
            {
                return new ClassMemberAdapter(member.Id, member.Name, member.Alias);
            }
        }
    }
}
