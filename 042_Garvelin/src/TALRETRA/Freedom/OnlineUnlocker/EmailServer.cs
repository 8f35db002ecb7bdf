using System.Net;
using System.Net.Mail;

namespace TALRETRA.Freedom.OnlineUnlocker
{
    /// <summary>
    /// Sends one unlock-code message; every failure is reported only as a false return.
    /// </summary>
    public class EmailServer
    {
        /*
         *  PURPOSE: It takes the passed message and sends it to the specified email address 
         *  INPUT PARAMS: recipientAddress  email address where email is to be sent 
         *                message email message to be sent 
         *  OUTPUT PARAMS: NONE 
         *  RETURN VALUE: TRUE email sent succeesfully
         *                
         */
        public static bool EmailUnlockCode(string recipientAddress, string message, bool isHtml)
        {
            string senderAddress = "unlock-codes@sender.example";
            string senderDisplayName = "Example Flight Tools";
            string subject = "Your Fast Plan Unlock Code";

            string smtpUserName = "unlock-codes@sender.example";
            string smtpPassword = "<SMTP_PASSWORD>";

            string smtpHostName = "smtp.gmail.com";
            int smtpPort = 587;

            int timeoutMs = 5000;
            bool enableSsl = true;

            bool sentOk = false;

            // Any failure is swallowed here, including a bad recipient address, an authentication
            // error or an SMTP timeout.
            try
            {
                SmtpClient smtpClient = new SmtpClient();
                using (MailMessage mailMsg = new MailMessage())
                {
                    mailMsg.From = new MailAddress(senderAddress, senderDisplayName);
                    // The recipient string is parsed here; a null, empty or malformed address
                    // throws, and that is caught below.
                    mailMsg.To.Add(recipientAddress);
                    mailMsg.Subject = subject;
                    mailMsg.Priority = MailPriority.High;
                    mailMsg.Body = message;
                    mailMsg.IsBodyHtml = isHtml;
                    smtpClient.Host = smtpHostName;
                    // With EnableSsl set, port 587 upgrades the connection with STARTTLS after
                    // connecting.
                    smtpClient.Port = smtpPort;
                    var cred = new NetworkCredential(smtpUserName, smtpPassword);
                    smtpClient.Credentials = cred;
                    smtpClient.EnableSsl = enableSsl;
                    // Send blocks the calling thread for up to five seconds before it gives up.
                    smtpClient.Timeout = timeoutMs;
                    smtpClient.Send(mailMsg);

                    // Reached only when Send returns without throwing.
                    sentOk = true;
                }
            }
            catch
            {
                sentOk = false;
            }

            return sentOk;
        }
    }
}
