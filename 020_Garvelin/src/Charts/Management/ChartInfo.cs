/*
 * Describes one chart series: it keeps the MapSeries, the zoom extents that carry a real zoom
 * level, a family name parsed from the series code, and an enabled flag read from settings at
 * construction. The format provider is created lazily on first access and kept until
 * DisposeChartFormatProvider clears it, so IsChartFormatProviderLoaded reports whether one is
 * held. Equality compares only the series codes.
 */
using PRITEDEX.Freedom.DataAccess.Charts;

using PRITEDEX.Freedom.Domain;

using Garvelin.Common;
using Garvelin.Components.Common;
using Garvelin.Core;

using System;
using System.Collections.Generic;

using System.Text.RegularExpressions;

namespace Garvelin.Charts.Management
{
    public class ChartInfo : IEquatable<ChartInfo>
    {
        public readonly PRITEDEX.Freedom.Domain.MapSeries MapSeries;

        public PRITEDEX.Freedom.DataAccess.Charts.OsmChartFormatProvider _chartFormatProvider;


        public readonly IList<PRITEDEX.Freedom.DataAccess.Charts.ZoomExtent> ZoomExtents;

        internal ChartInfo( PRITEDEX.Freedom.Domain.MapSeries mapSeries,
                            PRITEDEX.Freedom.DataAccess.Charts.ZoomExtent[] zoomExtentArray )
        {
            MapSeries = mapSeries;

            
            ZoomExtents = new List<PRITEDEX.Freedom.DataAccess.Charts.ZoomExtent>();
            // Extents with ZoomLevel -1 are left out, so GetExtentForZoomLevel can only return
            // entries that carry a real level.
            for( int i = 0; i < zoomExtentArray.Length; i++ )
            {
                if( zoomExtentArray[ i ].ZoomLevel != -1 )
                {
                    ZoomExtents.Add( zoomExtentArray[ i ] );
                }
            }

            Family = GetChartFamilyFromName( mapSeries.Code );
            Enabled = SettingsManager.GetChartEnabled( MapSeries.Code );
        }

        public PRITEDEX.Freedom.DataAccess.Charts.OsmChartFormatProvider ChartFormatProvider
        { 
            get { return _chartFormatProvider ?? ( _chartFormatProvider = CreateChartFormatProvider() ); }
        }

        /// <summary>
        /// If the first construction throws, every loaded provider is disposed through ChartManager
        /// and construction is tried once more; the error is logged only after that retry succeeds,
        /// and a second failure propagates to whoever read ChartFormatProvider.
        /// </summary>
        private OsmChartFormatProvider CreateChartFormatProvider() {
            OsmChartFormatProvider chartFormatProvider;
            try {
                chartFormatProvider = new OsmChartFormatProvider( MapSeries );
            }
            catch( Exception ex ) {
                ChartManager.Instance.DisposeChartFormatProviders();
                chartFormatProvider = new OsmChartFormatProvider( MapSeries );
                Logging.Instance.LogError( "ChartInfo.CreateChartFormatProvider()", ex );
            }
            return chartFormatProvider;
        }

        public bool IsChartFormatProviderLoaded
        {
            get { return _chartFormatProvider != null; }
        }

        public void DisposeChartFormatProvider()
        {
            _chartFormatProvider.Dispose();
            _chartFormatProvider = null;
        }

        public static string GetChartFamilyFromName( string name )
        {
            // Captures everything up to the second hyphen. For example, "AB 12-Coast-3" gives "AB
            // 12-Coast", while a name with fewer than two hyphens, such as "Coast", fails to match
            // and yields an empty family.
            var match = Regex.Match( name, @"([a-zA-Z0-9_ ]+\-[\w\s]+)\-" );
            if( !match.Success )
            {
                return "";
            }

            return match.Groups[ 1 ].Value;
        }

        /// <summary>
        /// Linear scan that returns the first extent with this level; a miss returns
        /// ZoomExtent.CreateInvalidZoom() rather than null.
        /// </summary>
        public ZoomExtent GetExtentForZoomLevel( int zoomLevel )
        {
            for( int i = 0; i < ZoomExtents.Count; i++ )
            {
                if( ZoomExtents[ i ].ZoomLevel == zoomLevel )
                {
                    return ZoomExtents[ i ];
                }
            }

            return ZoomExtent.CreateInvalidZoom();
        }

        public string Family { get; private set; }

        public bool Enabled { get; set; }

        public bool Equals( ChartInfo other )
        {
            return other.MapSeries.Code == MapSeries.Code;
        }
    }
}
