/*
 * Defines a request-level ASP.NET health-monitoring event without an exception that carries extra
 * text. It formats the way ExceptionEvent does: base details, a blank line, then the text indented
 * one level.
 */
using System.Web.Management;
using System.Data.Entity;
using System.Data.Entity.Validation;
using Garvelin.ThunderCloud.DataAccess;

namespace Garvelin.ThunderCloud.General.WebEvents
{
    public class LogEvent : WebRequestEvent
    {
        private string _additionalInfo;

        public LogEvent(string msg, object eventSource, int eventCode, string additionalInfo)
            : base(msg, eventSource, eventCode)
        {
            _additionalInfo = additionalInfo;
        }

        public override void FormatCustomEventDetails(WebEventFormatter formatter)
        {
            base.FormatCustomEventDetails(formatter);
            formatter.AppendLine("");
            formatter.IndentationLevel += 1;
            formatter.AppendLine(_additionalInfo);
            formatter.IndentationLevel -= 1;
        }
    }
}
