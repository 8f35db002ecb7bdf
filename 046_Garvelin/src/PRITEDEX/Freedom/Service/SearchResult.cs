/*
 * Carries a search hit's id and entity type along with the renderable found. Empty uses id -1,
 * type Unknown and no renderable.
 */
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Drawing;

namespace PRITEDEX.Freedom.Service
{
	public struct SearchResult
	{
		public static SearchResult Empty = new SearchResult( -1, EntityType.Unknown, null );

		public readonly int UniqueId;
		public readonly EntityType ResultType;

		private IRenderable _valueFound;

		internal SearchResult( int uniqueId, EntityType type, IRenderable result )
		{
			this.UniqueId = uniqueId;
			this.ResultType = type;
			_valueFound = result;
		}

		public void Move( int x, int y )
		{
			if( _valueFound != null )
			{
				// Move does nothing without a renderable. x and y are the method's own copies, so
				// changes made through ref never reach the caller.
				_valueFound.Move( ref x, ref y );
			}
		}
	}
}
