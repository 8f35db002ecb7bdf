using System;
using System.Runtime.InteropServices;
using Garvelin.Components.Common;
using PRITEDEX.Freedom.Domain;

namespace PRITEDEX.Freedom.DataAccess.WeatherTypes
{
    /// <summary>
    /// The wind at one grid point as its two components in metres per second, as the GFS
    /// forecasts give them: west to east (U) and south to north (V). Stored as an 8-byte record.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct WindPoint
    {
        public float SouthToNorth;
        public float WestToEast;

        public WindPoint(float southToNorth, float westToEast)
        {
            SouthToNorth = southToNorth;
            WestToEast = westToEast;
        }

        /// <summary>
        /// Speed and the direction the wind blows from: a wind blowing towards the north (V &gt; 0)
        /// comes from 360.
        /// </summary>
        public WindVelocity Velocity
        {
            get
            {
                var metresPerSecond = Math.Sqrt(WestToEast * WestToEast + SouthToNorth * SouthToNorth);
                var fromDegrees = Math.Atan2(-WestToEast, -SouthToNorth) * 180.0 / Math.PI;
                if (fromDegrees <= 0) fromDegrees += 360.0;
                return new WindVelocity(new Bearing(fromDegrees, BearingUnit.Degrees), new Speed((float)metresPerSecond, SpeedUnit.MetersPerSecond));
            }
        }
    }
}
