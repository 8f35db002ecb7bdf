using System.Collections.Generic;

namespace Garvelin.Windows.UI.UsersAndGroups
{
    /// <summary>
    /// A class of users: one of the supergroup's own, or one shared in from another supergroup.
    /// </summary>
    public interface ISupergroupClass
    {
        int Id { get; }
        int SupergroupId { get; }
        string Name { get; }
        string SupergroupName { get; }
        bool IsShared { get; }
        IEnumerable<IClassMember> Members { get; }
    }
}
