/*
 * Represents wind as the direction it blows from plus a speed. It parses from and formats to a
 * direction/speed text form and compares by value. Its calculations combine the wind with a course
 * or heading and an airspeed to give headwind and crosswind parts, ground speed and the heading to
 * fly.
 */
using System;

using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.Domain {
    public class WindVelocity {
        public WindVelocity(Bearing directionDegrees, Speed speedKnots) {
            Speed = speedKnots;
            Direction = directionDegrees;
        }

        /// <summary>
        /// Accepts exactly two integer parts, degrees then knots: "270/15" gives 270° at 15 kt. Any
        /// other shape returns a new calm wind instead of throwing.
        /// </summary>
        public static WindVelocity FromString(string str) {
            var wind = str.Split('/');
            int speed, direction;
            if (wind.Length == 2 && int.TryParse(wind[0], out direction) && int.TryParse(wind[1], out speed)) {
                return new WindVelocity(new Bearing(direction), new Speed(speed, SpeedUnit.Knots));
            }
            return Calm;
        }

        public Speed Speed { set; get; }

        public Bearing Direction { set; get; }

        public bool IsCalm {
            get { return Speed == Speed.Zero; }
        }

        /// <summary>
        /// Creates a new instance on each read. Compare with == or IsCalm, which use value
        /// equality.
        /// </summary>
        public static WindVelocity Calm {
            get { return new WindVelocity(Bearing.Zero, Speed.Zero); }
        }

        public override string ToString() {
            return String.Format("{0:000}/{1:00}", Direction.Degrees, Speed.Knots);
        }

        /// <summary>
        /// Let diff be the wind direction minus the heading. Crosswind is Speed·cos(90° − diff) and
        /// headwind is Speed·sin(90° − diff). Wind from 270 on heading 270 is all headwind; wind
        /// from 360 on heading 270 is all crosswind, positive from the right.
        /// </summary>
        public WindComponents GetWindComponents(Bearing heading) {
            var diffAngle = Direction.Degrees - heading.Degrees;
            var diffAngleRad = DegreesToRadians(90.0f - diffAngle);
            return new WindComponents(Math.Cos(diffAngleRad) * Speed.Knots, Math.Sin(diffAngleRad) * Speed.Knots);
        }

        public Speed CalculateGroundSpeed(Bearing crs, Speed airspeed) {
            var windSpeed = Speed.MetresPerSecond;
            var windDirectionDegrees = Direction.Degrees - 180; //-180 is because the wind direction we get from the MET says the wind is BLOWING FROM that direction. We want wind direction INTO the wind ie blowing towards that direction so 180 degress needs to be minused
            var airspeedMps = airspeed.MetresPerSecond;
            var bearingDegrees = crs.Degrees;
            // Applies the law of cosines to the airspeed and wind in metres per second, where the
            // angle reduces to wind direction minus course. Wind straight down the course gives
            // |air − wind| (50 − 10 = 40 m/s), and a direct tailwind gives air + wind.
            var groundSpeed = Math.Sqrt(Math.Pow(airspeedMps, 2) + Math.Pow(windSpeed, 2) - 2 * airspeedMps * windSpeed * Math.Cos(DegreesToRadians(180 + windDirectionDegrees - bearingDegrees)));
            return new Speed(groundSpeed, SpeedUnit.MetersPerSecond);
        }

        public Bearing CalculateWindCorrectedHeading(Bearing crs, Speed groundspeed) {
            // Zero ground speed would divide by zero below, so a zero bearing is returned instead.
            if (groundspeed.MetresPerSecond == 0) return new Bearing(0);
            var windToCourseAngle = 180 + Direction.Degrees - crs.Degrees;
            var crosswindSpeed = Speed.MetresPerSecond * Math.Sin(DegreesToRadians(windToCourseAngle));
            var correctionAngleSine = crosswindSpeed / groundspeed.MetresPerSecond;
            // Course 0°, wind from 90° at 10 m/s and ground speed 50 m/s give a sine of −0.2 and a
            // heading of about 11.5°, turned toward the wind. A ratio beyond ±1 makes Asin return
            // NaN.
            return new Bearing(crs.Radians - (float) Math.Asin(correctionAngleSine), BearingUnit.Radians);
        }

        public Bearing CalculateRequiredHeading(Bearing track, Speed trueAirSpeed) {
            // Works in knots and radians. Track 0°, wind from 90° at 10 kt and 100 kt true
            // airspeed give asin(0.1), about 5.7°.
            return new Bearing((float) (track.Radians + Math.Asin(Speed.Knots * Math.Sin(track.Radians - (Direction.Radians + Math.PI))/trueAirSpeed.Knots)), BearingUnit.Radians);
        }

        [Obsolete]
        public Speed CalculateGroundSpeedOld(Bearing heading, Speed airspeed) {
            var windspeed = Speed.Knots;
            var winddirection = (double) Direction.Degrees - heading.Degrees;
            var winddirectionRads = DegreesToRadians(winddirection);
            var hdgKnots = airspeed.Knots;
            var gs = hdgKnots * Math.Sqrt(1.0 - Math.Pow((windspeed/hdgKnots)*Math.Sin(winddirectionRads), 2.0)) - windspeed*Math.Cos(winddirectionRads);
            return new Speed((float) gs, SpeedUnit.Knots);
        }

        [Obsolete]
        public Bearing CalculateWindCorrectionOld(Bearing heading, Speed airspeed) {
            var windspeed = Speed.Knots;
            var winddirection = Direction.Degrees;
            var hdgKnots = airspeed.Knots;
            var wca = RadiansToDegrees(Math.Asin((windspeed/hdgKnots)*Math.Sin(DegreesToRadians(winddirection - heading.Degrees))));
            return new Bearing((float) wca);
        }

        private static double DegreesToRadians(double degrees) {
            return (Math.PI/180.0) * degrees;
        }

        private static double RadiansToDegrees(double radians) {
            return (180.0 / Math.PI) * radians;
        }

        /// <summary>
        /// A null or non-WindVelocity argument is unequal; otherwise direction and speed are
        /// compared with their own equality operators.
        /// </summary>
        public override bool Equals(object obj) {
            var wv = obj as WindVelocity;
            return ((object) wv != null) && (Direction == wv.Direction) && (Speed == wv.Speed);
        }

        public override int GetHashCode() {
            // Truncates degrees and knots to int and XORs them: 270° and 15 kt give 257.
            return (int) Direction.Degrees ^ (int) Speed.Knots;
        }

        public static bool operator ==(WindVelocity wv0, WindVelocity wv1) {
            // Casting to object avoids calling this operator recursively. Two nulls are equal.
            if ((object) wv0 == null) return (object) wv1 == null;
            return wv0.Equals(wv1);
        }

        public static bool operator !=(WindVelocity wv0, WindVelocity wv1) {
            return !(wv0 == wv1);
        }
    }

    public struct WindComponents {
        private double _crosswindSpeed;
        private double _headwindSpeed;

        public WindComponents(double crosswindSpeed, double headwindSpeed) {
            _crosswindSpeed = crosswindSpeed;
            _headwindSpeed = headwindSpeed;
        }

        public double CrosswindSpeed {
            get { return _crosswindSpeed; }
            set { _crosswindSpeed = value; }
        }

        public double HeadwindSpeed {
            get { return _headwindSpeed; }
            set { _headwindSpeed = value; }
        }

        public override string ToString() {
            return string.Format("Headwind: {0:0.00}, Crosswind: {1:0.00}", _headwindSpeed, _crosswindSpeed);
        }
    }
}
