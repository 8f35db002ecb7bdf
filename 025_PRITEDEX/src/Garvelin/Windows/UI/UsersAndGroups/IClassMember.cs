namespace Garvelin.Windows.UI.UsersAndGroups
{
    /// <summary>
    /// A member of a class as the operation screens list it: the user's id, name and alias.
    /// </summary>
    public interface IClassMember
    {
        int Id { get; }
        string Name { get; }
        string Alias { get; }
        string AliasOrUsername { get; }
        string FormattedNameWithAlias { get; }
        string FormattedAliasWithName { get; }
    }
}
