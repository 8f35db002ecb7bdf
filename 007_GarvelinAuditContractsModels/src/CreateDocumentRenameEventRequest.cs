/*
 * Extends a document event request with the file's name before it was renamed.
 */
namespace Garvelin.Audit.Contracts.Models
{
    public class CreateDocumentRenameEventRequest : CreateDocumentEventRequest
    {
        public string PreviousFileName { get; set; } = string.Empty;
    }
}
