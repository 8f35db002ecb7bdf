/*
 * Holds one cloud layer that the TAF decoder reads from groups such as SCT040.
 */
namespace Garvelin.Weather.Taf {
    public class CloudCoverage {
        /// <summary>
        /// The group's digits times 100, so BKN025 gives 2500.
        /// </summary>
        public int AltitudeFeet { get; set; }
        public CloudCoverageType Type { get; set; }

        #region Object overrides
        public override string ToString()
        {
            return $"[CloudCoverage: AltitudeFeet={AltitudeFeet}, Type={Type}]";
        }
        #endregion
    }
}
