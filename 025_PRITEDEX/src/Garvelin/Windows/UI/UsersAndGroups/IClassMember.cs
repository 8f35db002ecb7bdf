namespace Garvelin.Windows.UI.UsersAndGroups
{
    /// <summary>
    /// A member of a class as the operation screens list it: the user's id, name and alias.
    /// </summary>
    public interface IClassMember
    {
        int Id { get; }
        string AliasOrUsername { get; }
        string FormattedAliasWithName { get; }
    }
}
