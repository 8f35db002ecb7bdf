/*
 * Immutable pair of sunrise and sunset times plus two flags, created only inside this assembly
 * through the internal constructor and read through get-only properties.
 */
using System;
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.Service {
	/// <summary>
	/// Holds the time the sun rises above, and sets below, the horizon.
	/// </summary>
	public struct SunriseSunsetInfo
	{
        private readonly DateTime _riseTime;
        private readonly DateTime _setTime;
	    private readonly bool _isSunrise;
	    private readonly bool _isSunset;

        internal SunriseSunsetInfo(DateTime riseTime, DateTime setTime, bool isSunrise, bool isSunset)
	    {
	        _riseTime = riseTime;
	        _setTime = setTime;
	        _isSunrise = isSunrise;
            _isSunset = isSunset;
	    }

        public DateTime RiseTime
        {
            get { return _riseTime; }
        }

        public DateTime SetTime
        {
            get { return _setTime; }
        }

	    public bool IsSunrise
	    {
            get { return _isSunrise; }
	    }

	    public bool IsSunset
	    {
            get { return _isSunset; }
	    }

        /// <summary>
        /// Shows only the times, in the current culture's short time format, and drops the dates; a
        /// default instance shows the time of DateTime.MinValue for both.
        /// </summary>
        public override string ToString()
        {
            return "Rise: " + _riseTime.ToShortTimeString() + ", set: " + _setTime.ToShortTimeString();
        }
	}
}
