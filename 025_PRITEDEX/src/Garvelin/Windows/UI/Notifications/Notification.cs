using System;

namespace Garvelin.Windows.UI.Notifications
{
    /// <summary>
    /// One message for the user: where it came from, what it says and when it was raised.
    /// </summary>
    public class Notification
    {
        public Notification(string title, string message, DateTime time)
        {
            Title = title;
            Message = message;
            Time = time;
        }

        public string Title { get; private set; }

        public string Message { get; private set; }

        public DateTime Time { get; private set; }

        public override string ToString()
        {
            return string.IsNullOrEmpty(Title) ? Message : Title + ": " + Message;
        }
    }
}
