/*
 * Presents a class shared in from another supergroup as an ISupergroupClass with IsShared true. It
 * copies the source class and supergroup ids and names, and turns each shared user into a
 * ClassMemberAdapter.
 */
using System.Collections.Generic;
using System.Linq;
using Garvelin.Components.ThunderCloud.Client;

namespace Garvelin.Windows.UI.UsersAndGroups
{
    public partial class MissionEditWindow
    {
        private class SharedClassAdapter : ISupergroupClass
        {
            public int Id { get; }
            public int SupergroupId { get; }
            public string Name { get; }
            public string SupergroupName { get; }
            public string Description { get; }

            public bool IsShared { get; }
            public IEnumerable<IClassMember> Members { get; }

            public SharedClassAdapter(SharedClass @class)
            {
                // Id is the source supergroup's class id, so it can equal a local class id. When
                // it does, Init keeps the local class in _classes.
                Id = @class.FromSupergroupClassId;
                SupergroupId = @class.FromSupergroupId;
                Name = @class.FromSupergroupClassName;
                SupergroupName = @class.FromSupergroupName;
                Description = @class.Description;
                // Select is deferred, so every enumeration of Members builds new adapters from
                // SharedUsers.
                Members = @class.SharedUsers.Select(ToClassMember);
                IsShared = true;
            }

            private IClassMember ToClassMember(SharedUser member)
            {
                return new ClassMemberAdapter(member.Id, member.UserName, member.Alias);
            }
        }
    }
}
