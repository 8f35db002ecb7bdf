/*
 * Loads and saves one vector entity of type T by id, delegating both to the archive reader the
 * constructor fetches once through VectorManager's renderer for T.
 */
using Garvelin.Vector.Internal;

namespace Garvelin.Vector
{
    public class VectorEntityEditor<T> where T : IVectorDefinition
    {
        readonly VectorArchiveReader<T> _reader;
        
        public VectorEntityEditor()
        {
            _reader = VectorManager.Instance.GetRenderer<T>().GetLoader().GetReader();
        }

        public T Load(uint entityId)
        {
            return _reader.GetShape(entityId);
        }

        public void Save(uint entityId, T entity)
        {
            _reader.EditShape(entityId, entity);
        }
    }
}
