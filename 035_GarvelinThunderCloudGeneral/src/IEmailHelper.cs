/*
 * Declares a single email-sending call in which only the recipients, subject, body and HTML flag
 * are required.
 */
using System.Net.Mail;

namespace Garvelin.ThunderCloud.General
{
    public interface IEmailHelper
    {
        void SendEmail(string recipients, string subject, string messageBody, bool isHtml, MailPriority mailPriority = MailPriority.Normal, string sendersEmail = "", string sendersName = "", string fileAttachment = "");
    }
}
