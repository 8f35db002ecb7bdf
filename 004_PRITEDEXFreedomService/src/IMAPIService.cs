/*
 * Contract for adding file attachments and showing a mail-sending popup.
 */
namespace PRITEDEX.Freedom.Service
{
    public interface IMAPIService
    {
        void AddAttachment(string strAttachmentFileName);
        int SendMailPopup(string strSubject, string strBody);
    }
}
