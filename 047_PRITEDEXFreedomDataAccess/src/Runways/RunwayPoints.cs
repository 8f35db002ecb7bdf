using System.Drawing;

namespace PRITEDEX.Freedom.DataAccess.Runways
{
    /// <summary>
    /// The drawn points of a runway shape: its two ends followed by its centre.
    /// </summary>
    public struct RunwayPoints
    {
        private readonly PointF[] _points;

        public RunwayPoints(PointF[] drawPoints)
        {
            _points = drawPoints;
        }

        public bool IsValid
        {
            get { return _points != null && _points.Length >= 3; }
        }

        public PointF RunwayCenter
        {
            get { return _points[2]; }
        }
    }
}
