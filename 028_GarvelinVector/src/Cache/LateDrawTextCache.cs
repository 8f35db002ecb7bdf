/*
 * A shared registry of text painters gathered during drawing, reached through the static Instance,
 * plus a settable converter from two pixel floats to a Location. GetPainters returns the live
 * list, so ClearPainters also empties what earlier callers hold.
 */
using System.Collections.Generic;
using Garvelin.Components.Common;
using Extensions = Garvelin.Components.Common.Extensions;

namespace Garvelin.Vector.Cache
{
    public sealed class LateDrawTextCache
    {
        public static readonly LateDrawTextCache Instance = new LateDrawTextCache();

        private readonly IList<LateDrawTextPainter> _painters;

        public LateDrawTextCache()
        {
            _painters = new List<LateDrawTextPainter>(4);
        }

        public void AddPainter(LateDrawTextPainter painter)
        {
            _painters.Add(painter);
        }

        public IList<LateDrawTextPainter> GetPainters()
        {
            return _painters;
        }

        public void ClearPainters()
        {
            _painters.Clear();
        }

        /// <summary>
        /// Stays null until a caller assigns it.
        /// </summary>
        public Extensions.Function<float, float, Location> PixelToLatitudeLongitudeConvertor { get; set; }
    }
}
