/*
 * Defines an ASP.NET health-monitoring error event that carries an extra free-text string. When
 * the event is formatted, the base details are written first, followed by a blank line and then
 * the extra text one indentation level deeper.
 */
using System;
using System.Web.Management;
using System.Data.Entity;
using System.Data.Entity.Validation;

namespace Garvelin.ThunderCloud.General.WebEvents
{
    public class ExceptionEvent : WebBaseErrorEvent
    {
        private string _additionalInfo;

        public ExceptionEvent(string msg, object eventSource, int eventCode, System.Exception e, string additionalInfo)
            : base(msg, eventSource, eventCode, e)
        {
            _additionalInfo = additionalInfo;
        }

        public ExceptionEvent(string msg, object eventSource, int eventCode, int eventDetailCode, System.Exception e, string additionalInfo)
            : base(msg, eventSource, eventCode, eventDetailCode, e)
        {
            _additionalInfo = additionalInfo;
        }

        public override void FormatCustomEventDetails(WebEventFormatter formatter)
        {
            base.FormatCustomEventDetails(formatter);
            formatter.AppendLine("");
            // The indentation level is raised only for the extra text and lowered again
            // afterwards, so any later output from the formatter is not shifted.
            formatter.IndentationLevel += 1;
            formatter.AppendLine(_additionalInfo);
            formatter.IndentationLevel -= 1;
        }
    }
}
