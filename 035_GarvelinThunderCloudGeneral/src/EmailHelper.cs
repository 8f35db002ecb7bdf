/*
 * Sends mail over SMTP using the server, credentials and default sender read once from appSettings
 * at construction. The parameterless constructor reads them through ConfigurationHelper, and the
 * other accepts any IConfigurationHelper. SendEmail builds a MailMessage, fills in the default
 * sender where none is given, and sends it synchronously.
 */
using System.Net;
using System.Net.Mail;

namespace Garvelin.ThunderCloud.General
{
    public class EmailHelper : IEmailHelper
    {
        private readonly string _server;
        private readonly int _port;
        private readonly int _timeOut;
        private readonly bool _enableSsl;
        private readonly string _username;
        private readonly string _password;
        private readonly string _sendersEmailAddress;
        private readonly string _sendersName;

        public EmailHelper() : this(new ConfigurationHelper())
        {
        }

        public EmailHelper(IConfigurationHelper configHelper)
        {
            _server = configHelper.GetAppSetting("smtpserver");
            // A missing or non-numeric setting falls back to port 587, a 30000 ms timeout and SSL
            // on; the string settings stay null when absent.
            _port = configHelper.GetAppSettingInt("smtpport", 587);
            _timeOut = configHelper.GetAppSettingInt("smtptimeout", 30000);
            _enableSsl = configHelper.GetAppSettingBool("smtpenablessl", true);
            _username = configHelper.GetAppSetting("smtpusername");
            _password = configHelper.GetAppSetting("smtppassword");
            _sendersEmailAddress = configHelper.GetAppSetting("smtpsendersemailaddress");
            _sendersName = configHelper.GetAppSetting("smtpsendersname");
        }

        public void SendEmail(string recipients, string subject, string messageBody, bool isHtml, MailPriority mailPriority = MailPriority.Normal, string sendersEmail = "", string sendersName = "", string fileAttachment = "")
        {
            SmtpClient smtpClient = new SmtpClient();
            using (MailMessage message = new MailMessage())
            {

                // use default senders email address and name
                // if those values are not explicitly provided
                if (string.IsNullOrEmpty(sendersEmail))
                {
                    sendersEmail = _sendersEmailAddress;
                }
                if (string.IsNullOrEmpty(sendersName))
                {
                    sendersName = _sendersName;
                }

                message.From = new MailAddress(sendersEmail, sendersName);
                foreach (string emailAddress in recipients.Split(','))
                {
                    message.To.Add(emailAddress);
                }
                message.Subject = subject;
                message.Body = messageBody;
                message.IsBodyHtml = isHtml;
                message.Priority = mailPriority;                //set message priority

                //attachment support if said so
                if (!string.IsNullOrEmpty(fileAttachment))
                {
                    // The attachment is read from this file path; disposing the message at the end
                    // of the using block also disposes the attachment.
                    Attachment emailAttachment = new Attachment(fileAttachment);
                    message.Attachments.Add(emailAttachment);
                }

                smtpClient.Host = _server;
                smtpClient.Port = _timeOut;
                smtpClient.Credentials = new NetworkCredential(_username, _password);
                smtpClient.EnableSsl = _enableSsl;
                smtpClient.Timeout = _timeOut;
                smtpClient.Port = _port;
                // Send blocks until the server accepts the message or the Timeout elapses, and it
                // throws on failure; nothing here catches that.
                smtpClient.Send(message);
            }
        }
    }
}
