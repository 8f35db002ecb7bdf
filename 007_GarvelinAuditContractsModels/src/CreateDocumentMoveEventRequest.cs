/*
 * Extends a document event request with the path the file had before it was moved.
 */
namespace Garvelin.Audit.Contracts.Models
{
    public class CreateDocumentMoveEventRequest : CreateDocumentEventRequest
    {
        public string PreviousFilePath { get; set; } = string.Empty;
    }
}
