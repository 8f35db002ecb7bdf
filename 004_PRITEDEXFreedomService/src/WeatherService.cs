/*
 * Process-wide singleton holding a view date and time that callers set and read.
 */
using System;
using System.Collections.Generic;
using PRITEDEX.Freedom.DataAccess.Mappers;
using PRITEDEX.Freedom.Domain;
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.Service
{
    public class WeatherService
    {
        static readonly object _lock = new object();
        static volatile WeatherService _instance;

        public static WeatherService Instance{
            get {
                // Double-checked locking: the unlocked check skips the lock once the instance
                // exists, the second check inside the lock stops two racing threads from each
                // creating one, and volatile makes the stored reference visible to other threads.
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null) _instance = new WeatherService();
                    }
                }
                return _instance;
            }
        }

        private DateTime _time;
        public DateTime ViewDateTime
        {
            get { return _time; }
            set { _time = value; }
        }

        private WeatherService(){
            
        }

        public IList<Weather> GetWeather(Region region)
        {
            return new List<Weather>();
        }
        public IList<Weather> GetWeather(Region region, bool applyFilter)
        {
            return new List<Weather>();
        }

        public Weather GetWeather(int id)
        {
            return null;
        }
    }
}
