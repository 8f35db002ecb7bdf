using System.CodeDom.Compiler;
using System.ComponentModel;

namespace Garvelin.Common.ErrorReportGateway
{
    [GeneratedCode("System.Web.Services", "4.7.3056.0")]
    public delegate void ReportErrorCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
}
