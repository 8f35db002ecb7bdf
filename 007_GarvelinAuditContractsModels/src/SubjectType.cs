/*
 * Kinds of thing an audit event refers to, numbered from 1.
 */
namespace Garvelin.Audit.Contracts.Models
{
    public enum SubjectType
    {
        User = 1,
        Operation = 2,
        Organisation = 3,
        File = 4,
        Folder = 5
    }
}
