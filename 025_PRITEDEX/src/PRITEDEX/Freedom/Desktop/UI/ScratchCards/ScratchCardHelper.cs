using System;
using System.Net;
using System.Text;
using System.Web;
using PRITEDEX.Freedom.Desktop.UI.Constants;

namespace PRITEDEX.Freedom.Desktop.UI.ScratchCards
{
    /// <summary>
    /// Activates a scratch-card voucher for a user on the voucher server (the handler the
    /// scratch-card forms use).
    /// </summary>
    public class ScratchCardHelper
    {
        /// <summary>
        /// Sends the voucher code and the user's e-mail address; true when the server answers that
        /// the voucher is active. A failure to reach the server throws.
        /// </summary>
        public bool ActivateVoucher(string voucherCode, string emailAddress)
        {
            // The code and the e-mail address, joined by CRLF, URL-token encoded into the address.
            string data = HttpServerUtility.UrlTokenEncode(Encoding.UTF8.GetBytes(string.Format("{0}\r\n{1}", voucherCode, emailAddress)));

            string response;
            using (var client = new WebClient())
            {
                response = client.DownloadString(string.Format(ScratchcardConstants.ScratchcardUrl.Get, data));
            }

            // The first line is the status.
            string[] lines = response.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            return lines.Length > 0 && lines[0] == ScratchcardConstants.ResponseKeys.Success;
        }
    }
}
