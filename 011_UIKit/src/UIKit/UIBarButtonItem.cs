/*
 * Holds a bar button's title, style and click handler. The system-item constructor sets none of
 * them, so Title stays null and Style keeps its default.
 */
using System;

namespace UIKit
{
    public class UIBarButtonItem
    {
        private readonly EventHandler _handler;

        public UIBarButtonItem(string title, UIBarButtonItemStyle style, EventHandler handler)
        {
            Title = title;
            Style = style;
            _handler = handler;
        }

        public UIBarButtonItem(UIBarButtonSystemItem item)
        {
        }

        public UIBarButtonItemStyle Style { get; set; }

        public string Title { get; set; }
    }
}
