/*
 * Conditions for one TAF line or part of a line; the decoder fills fields in token order and
 * leaves unmatched ones at their defaults.
 */
namespace Garvelin.Weather.Taf {
    using System;
    using System.Collections.Generic;

    public class ForecastSection {
        public ForecastSection() {
            CloudCoverageLevels = new List<CloudCoverage>();
            PresentWeather = new List<PresentWeatherType>();
        }

        public ForecastSectionType SectionType { get; set; }

        public DateTime ValidFrom { get; set; }

        /// <summary>
        /// An end hour of 24 becomes 00:00 on the next day.
        /// </summary>
        public DateTime ValidTo { get; set; }

        /// <summary>
        /// CAVOK is stored as 9999.
        /// </summary>
        public int VisibilityMetres { get; set; }

        public ForecastWindInformation WindInformation { get; set; }

        public IList<CloudCoverage> CloudCoverageLevels { get; private set; }

        public int ProbabilityPercentage { get; set; }

        /// <summary>
        /// Filled from the tokens left after the cloud layers, parsed again as a nested section.
        /// </summary>
        public ForecastSection ProbabilitySection { get; set; }

        public PresentWeatherSeverity PresentWeatherSeverity { get; set; }

        public IList<PresentWeatherType> PresentWeather { get; private set; }
    }
}
