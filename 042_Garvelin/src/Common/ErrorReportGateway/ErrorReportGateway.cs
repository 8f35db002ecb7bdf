using System.Web.Services;
using System.Web.Services.Protocols;

namespace Garvelin.Common.ErrorReportGateway
{
    /// <summary>
    /// Client of the error report web service (SOAP); Url is set by the caller.
    /// </summary>
    [WebServiceBinding(Name = "ErrorReportGatewaySoap", Namespace = "http://tempuri.org/")]
    public class ErrorReportGateway : SoapHttpClientProtocol
    {
        [SoapDocumentMethod("http://tempuri.org/ReportError")]
        public void ReportError(string errorReport)
        {
            Invoke("ReportError", new object[] { errorReport });
        }
    }
}
