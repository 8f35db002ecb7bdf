/*
 * Shares the active route with chosen peers. The list is filled once from a snapshot of the peer
 * tracker, sorted by AliasOrUsername, and each peer is wrapped in a PeerItem so the row shows
 * AliasWithUsername while keeping the peer. Send collects the ids of the ticked peers and hands
 * them to DocumentManager.UploadRoute. Its callback reports how many were sent, and the form then
 * shows the count and closes only if at least one was sent.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Garvelin.Core;

namespace Garvelin.Windows.UI.RoutePlanner
{
    /// <summary>
    /// Sends the active route to the ticked members of the user's group through ThunderCloud.
    /// </summary>
    public class ShareRouteForm : Form
    {
        private readonly CheckedListBox _users;
        private readonly Button _send;

        public ShareRouteForm()
        {
            Text = "Share Route";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(300, 300);

            _users = new CheckedListBox { Bounds = new Rectangle(10, 10, 280, 246), CheckOnClick = true, IntegralHeight = false };
            // Peers that join after this snapshot do not appear until the form is opened again.
            foreach (var peer in PeerTracker.Instance.GetSnapshot().OrderBy(p => p.AliasOrUsername))
            {
                _users.Items.Add(new PeerItem(peer));
            }
            _send = new Button { Text = "Send", Bounds = new Rectangle(132, 266, 75, 26) };
            _send.Click += (s, e) => Send();
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Bounds = new Rectangle(215, 266, 75, 26) };
            Controls.AddRange(new Control[] { _users, _send, cancel });
            CancelButton = cancel;
        }

        private void Send()
        {
            // The cast holds because PeerItem is the only type added to the list.
            List<int> userIds = _users.CheckedItems.Cast<PeerItem>().Select(p => p.Peer.Id).ToList();
            // With nothing ticked, Send does nothing and the form stays open.
            if (userIds.Count == 0)
            {
                return;
            }

            // Send is disabled so that no second upload can start while one is running; the
            // callback enables it again.
            _send.Enabled = false;
            // BeginInvoke runs the callback's body on the form's thread, whatever thread
            // UploadRoute calls it from.
            DocumentManager.Instance.UploadRoute(userIds, sent => BeginInvoke((MethodInvoker)delegate
            {
                _send.Enabled = true;
                MessageBox.Show(this, string.Format("The route was sent to {0} of {1} users.", sent, userIds.Count), Text);
                // For example, 0 of 3 shows the message and keeps the form open for another try,
                // while 2 of 3 closes it with OK.
                if (sent > 0)
                {
                    DialogResult = DialogResult.OK;
                }
            }));
        }

        private class PeerItem
        {
            public PeerItem(TrackedPeerInfo peer)
            {
                Peer = peer;
            }

            public TrackedPeerInfo Peer { get; private set; }

            public override string ToString()
            {
                return Peer.AliasWithUsername;
            }
        }
    }
}
