/*
 * Wind read from a TAF group such as 24015G25KT, which gives direction 240, speed 15 and gust 25.
 */
namespace Garvelin.Weather.Taf {
    public class ForecastWindInformation {
        public int Direction { get; set; }
        public int Speed { get; set; }
        public bool IsGusting { get; set; }
        public int GustSpeed { get; set; }
        /// <summary>
        /// Set for VRB groups, which leave Direction at 0.
        /// </summary>
        public bool IsVariable { get; set; }

        #region Overrides of Object
        public override string ToString()
        {
            return $"[WindInformation: Direction={Direction}, Speed={Speed}, IsGusting={IsGusting}, GustSpeed={GustSpeed}, IsVariable={IsVariable}]";
        }
        #endregion
    }
}
