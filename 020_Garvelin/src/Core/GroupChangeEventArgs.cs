/*
 * Holds the id and name of the new group, both filled in by the constructor.
 */
namespace Garvelin.Core
{
    public class GroupChangeEventArgs
    {
        public int NewGroupId { get; set; }
        public string NewGroupName { get; set; }

        public GroupChangeEventArgs(int id, string name)
        {
            NewGroupId = id;
            NewGroupName = name;
        }
    }
}
