/*
 * Toggles the Read flag of one stored NOTAM: MarkAsRead loads it by id, flips Read, saves it and
 * returns the new copy, so a second call undoes the first. Dispose drops the editor, after which
 * MarkAsRead fails.
 */
using System;
using Garvelin.Vector;

namespace PRITEDEX.Freedom.DataAccess.Notams
{
    public class NotamEditor : IDisposable
    {
        private VectorEntityEditor<NotamDefinition> _editor = new VectorEntityEditor<NotamDefinition>();
        private bool _disposing;

        public NotamDefinition MarkAsRead(uint entityId)
        {
            var entity = _editor.Load(entityId);
            entity.Read = !entity.Read;
            _editor.Save(entityId, entity);
            return entity;
        }

        public void Dispose()
        {
            if (_disposing)
            {
                return;
            }
            _disposing = true;
            _editor = null;
        }
    }
}
