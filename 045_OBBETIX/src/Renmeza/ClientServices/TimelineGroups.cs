/*
 * Handles messages that begin with an "@CODE " group tag. The code is the text between "@" and the
 * first space, trimmed and uppercased, then checked for emptiness, length, spaces, a leading "@"
 * and reserved names. The validation, extraction and prefixing helpers share this format, and
 * CheckFilterTimelineGroup compares an extracted code with the current one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Renmeza.ClientServices
{
    public class TimelineGroups
    {
        public const int TIMELINE_GROUP_CODE_MAX_CHARS = 15;

        public const string TIMELINE_GROUPS_ALL_BUTTON_TEXT = "All";

        public static readonly List<string> RESERVED_GROUP_CODES = new List<string> { TIMELINE_GROUPS_ALL_BUTTON_TEXT.ToUpper() };

        public static bool ValidateTimelineGroupMessage(string message, out string validationMessage)
        {
            validationMessage = null;
            if (message != null && !message.StartsWith("@")) { return true; } //validation N/A
            if (message == null) { validationMessage = "Empty message"; return false; }
            var body = ExtractTimelineGroupText(message);
            if (body == null || string.IsNullOrWhiteSpace(body)) { validationMessage = "Empty message body"; return false; }
            var tgCode = ExtractTimelineGroupCode(message, out validationMessage);
            if (tgCode == null) { return false; }
            return true;
        }

        /// <summary>
        /// Non-tagged text, including null, is returned unchanged; a tag with no space or nothing
        /// after the space yields an empty string.
        /// </summary>
        public static string ExtractTimelineGroupText(string text)
        {
            if (text != null && text.StartsWith("@"))
            {
                int pos = text.IndexOf(' ');
                if (pos > -1 && text.Length > pos + 1)
                {
                    text = text.Substring(pos + 1);
                }
                else
                {
                    text = "";
                }
            }
            return text;
        }

        /// <summary>
        /// Without a space, the result is null and validationMessage stays null. Example: "@ x"
        /// extracts an empty code and fails with "Empty Channel Name".
        /// </summary>
        public static string ExtractTimelineGroupCode(string text, out string validationMessage)
        {
            validationMessage = null;
            string result = null;
            if (text != null && text.StartsWith("@"))
            {
                int pos = text.IndexOf(' ');
                if (pos > -1)
                {
                    result = text.Substring(1, pos - 1);
                    // The substring stops before the first space, so Trim only removes other
                    // whitespace such as tabs; ToUpper makes codes case-insensitive for
                    // comparisons.
                    result = result.Trim();
                    result = result.ToUpper();
                    if (!ValidateTimelineGroupCode(result, out validationMessage)) { result = null; }
                }
            }
            return result;
        }

        /// <summary>
        /// Does not validate the code, so an invalid code produces text that
        /// ExtractTimelineGroupCode will reject.
        /// </summary>
        public static string PrependTimelineGroupCode(string text, string code)
        {
            text = "@" + code + " " + text;
            return text;
        }

        /// <summary>
        /// The order of checks decides which message is reported when several rules fail; the space
        /// rule can only trip for direct callers, since extraction stops at the first space.
        /// </summary>
        public static bool ValidateTimelineGroupCode(string tgCode, out string validationMessage)
        {
            validationMessage = null;
            if (string.IsNullOrEmpty(tgCode)) { validationMessage = "Empty Channel Name"; return false; }
            if (tgCode.Length > TIMELINE_GROUP_CODE_MAX_CHARS) { validationMessage = "Channel Name is too long"; return false; }
            if (tgCode.Contains(" ")) { validationMessage = "Channel Name cannot have spaces"; return false; }
            if (tgCode.StartsWith("@")) { validationMessage = "Channel Name cannot start with @"; return false; }
            if (RESERVED_GROUP_CODES.Contains(tgCode)) { validationMessage = "Reserved Channel Name"; return false; }
            return true;
        }

        /// <param name="currentTgCode">The string, null for no tg</param>
        /// <param name="text">the text to analyze</param>
        /// <param name="isPrivate">If message is private</param>
        /// <param name="isPromoted">if message is promoted</param>
        public static bool CheckFilterTimelineGroup(string currentTgCode, bool inPromotedView, string text, bool isPrivate, bool isPromoted)
        {
            if (!inPromotedView && isPrivate) { return false; }
            if (inPromotedView && isPrivate && isPromoted) { return false; }
            if (inPromotedView && isPromoted && currentTgCode == null)
            {
                return false;
            }
            if(inPromotedView && !isPromoted)
            {
                return true;
            }
            var tg = ExtractTimelineGroupCode(text, out var _);
            if (currentTgCode == null && tg != null)
            {
                return true;
            }
            if (currentTgCode != null && tg != currentTgCode)
            {
                return true;
            }
            return false;
        }
    }
}
