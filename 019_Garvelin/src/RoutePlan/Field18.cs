namespace Garvelin.RoutePlan
{
    /// <summary>
    /// Every entry is plain text with no checks on length, format or case, and each property stays
    /// null until it is set.
    /// </summary>
    public class Field18
    {
    	/// <summary>
        /// The ICAO 4 letter code for the aerodrome serving as the 
        /// point of departure, as specified in ICAO Documents 7910. 
        /// </summary>
        public string DepartureAerodrome { get; set; }
        
        /// <summary>
        /// The ICAO 4-letter code for the aerodrome serving as the 
        /// point of destination, as specified in ICAO Document 7910.
        /// 
        /// If there is more than one destination, insert the appropriate 
		/// ICAO 4 letter code followed by a space ate the beginning of the 
		/// route portion of the flight plan, and before so that so it is clear 
		/// it is a destination aerodrome. 
        /// </summary>
        public string DestinationAerodrome { get; set; }

        /// <summary>
        /// The date is kept as a string, so no format or range is enforced here.
        /// </summary>
        public string DateOfFlight { get; set; }
        
        /// <summary>
        /// The registration of the aircraft.
        /// </summary>
        public string Registration { get; set; }
        
        /// <summary>
        /// The elapsed time is kept as text and is not parsed into a duration.
        /// </summary>
        public string EstimatedElapsedTime { get; set; }
        
        public string TypeOfAircraft { get; set; }
        
        public string Remark { get; set; }
        
        public string AlternateDestination { get; set; }
        
        public string Navigation { get; set; }
    }
}
