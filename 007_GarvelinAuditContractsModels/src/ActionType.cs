/*
 * Kinds of audited action, numbered from 1, so a default zero value matches no named action.
 */
namespace Garvelin.Audit.Contracts.Models
{
    public enum ActionType
    {
        MoveFile = 1,
        UploadFile = 2,
        ShareFile = 3,
        DeleteFile = 4,
        RenameFile = 5,
        ViewFileViaGeoreference = 6,
        ViewFileViaDocumentManager = 7,
        UserAccessTokenExchangeFailed = 8,
        UserLevelChange = 9
    }
}
