using System.Drawing;
using System.Windows.Forms;
using Garvelin.Core;

namespace Garvelin.Windows.UI.Timeline
{
    /// <summary>
    /// The messages of the live feed (chat, system and alert messages) in time order, newest at
    /// the top: time, sender and text.
    /// </summary>
    public class TimelineControl : UserControl
    {
        private readonly ListView _list;

        public TimelineControl()
        {
            MinimumSize = new Size(250, 150);
            _list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HeaderStyle = ColumnHeaderStyle.None, BorderStyle = BorderStyle.None };
            _list.Columns.Add("Time", 60);
            _list.Columns.Add("From", 70);
            _list.Columns.Add("Message", 400);
            Controls.Add(_list);
        }

        /// <summary>
        /// Puts the message in its place by time; a message already shown (same id and time) is
        /// not added again. With reveal the list scrolls to it.
        /// </summary>
        public void AddMessage(TextMessage message, bool reveal)
        {
            if (InvokeRequired)
            {
                BeginInvoke((MethodInvoker)(() => AddMessage(message, reveal)));
                return;
            }

            int index = 0;
            foreach (ListViewItem existing in _list.Items)
            {
                var shown = (TextMessage)existing.Tag;
                if (shown.Id == message.Id && shown.TimeStamp == message.TimeStamp)
                {
                    return;
                }
                if (shown.TimeStamp <= message.TimeStamp)
                {
                    break;
                }
                index++;
            }

            var item = new ListViewItem(new[] { message.TimeStamp.ToLocalTime().ToString("HH:mm"), message.Username, message.Text }) { Tag = message };
            if (message.TextMessageType == TextMessageType.System)
            {
                item.ForeColor = Color.DimGray;
            }
            _list.Items.Insert(index, item);
            if (reveal)
            {
                item.EnsureVisible();
            }
        }
    }
}
