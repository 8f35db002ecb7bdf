/*
 * Event data with two flags saying whether private chats, group chats, or both are to be deleted.
 */
using System;

namespace Garvelin.Core
{
    public class DeleteChatEventArgs : EventArgs
    {
        public bool DeletePrivate { get; set; }
        public bool DeleteGroup { get; set; }

        public DeleteChatEventArgs(bool deletePrivate, bool deleteGroup)
        {
            DeletePrivate = deletePrivate;
            DeleteGroup = deleteGroup;
        }
    }
}
