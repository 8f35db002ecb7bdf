/*
 * Gives the map renderer its NOTAM painters: a single NotamIconPainter, created on first use and
 * returned for every zoom level and converter, so all callers share its deferred icon queue.
 */
using Garvelin.Vector;using Garvelin.Vector.Drawing;
using PRITEDEX.Freedom.Drawing;

namespace PRITEDEX.Freedom.DataAccess.Notams
{
    public class NotamPainterFactory : IRenderContextProvider
    {
        private NotamIconPainter _iconPainter;
        

        public NotamPainterFactory()
        {            
        }

        #region IRenderContextProvider Members
        /// <summary>
        /// The zoom level and converter are not used; the array always holds the one icon painter.
        /// </summary>
        public IPainter[] GetEntityPainters(int zoomLevel, ICoordinateConverter converter)
        {
    		return new IPainter[]
    		    {
				    	IconPainter
    				};
        }
        #endregion

        public NotamIconPainter IconPainter
    	{
            get
            {
                if (_iconPainter == null)
                    _iconPainter = new NotamIconPainter();
                return _iconPainter;
            }
    		
    	}
    }
}
