/*
 * Holds a pressure as a double in pascals. Each unit property's setter multiplies by a fixed
 * number of pascals per unit through UpdatePressure, and its getter divides by the same number
 * through GetPressue. ToAltitude and FromAltitude convert between pressure and altitude in feet
 * with a power-law formula. By default they measure from a reference pressure of 1013.25 mbar.
 */
using System;
using Garvelin.Components.Common;

namespace Garvelin.Components.Common
{
    public class Pressure
    {
        private double _pascals;
        /// <summary>
        /// A new instance is built on each get, so a caller that changes the returned object
        /// through a setter does not change the value other callers get.
        /// </summary>
        public static Pressure InternationalStandardAtmosphere
        {
            get
            {
                return new Pressure(1013.25, PressureUnit.MilliBars);
            }
        }

        public Pressure(double val, PressureUnit unit)
        {
            UpdatePressure(val, unit);
        }

        /// <summary>
        /// Multiplies by pascals per unit, e.g. 1013.25 mbar * 100 = 101325 Pa. An unknown unit
        /// leaves _pascals as it was, which is 0 when called from the constructor.
        /// </summary>
        private void UpdatePressure(double val, PressureUnit unit)
        {
            switch(unit)
            {
                case (PressureUnit.InchesOfMercury):
                    _pascals = val * 3386;
                    break;
                case (PressureUnit.MillimetersOfMercury):
                    _pascals = val * 133.322368;
                    break;
                case (PressureUnit.MilliBars):
                    _pascals = val * 100;
                    break;
                case (PressureUnit.StandardAtmosphere):
                    _pascals = val * 101325;
                    break;
                case (PressureUnit.Bar):
                    _pascals = val * 100000;
                    break;
                default:
                    return;
            }
        }

        /// <summary>
        /// This is the inverse of UpdatePressure. An unknown unit returns -1 rather than throwing.
        /// </summary>
        private double GetPressue(PressureUnit unit)
        {
            switch (unit)
            {
                case (PressureUnit.InchesOfMercury):
                    return _pascals / 3386;
                case (PressureUnit.MillimetersOfMercury):
                    return _pascals / 133.322368;
                case (PressureUnit.MilliBars):
                    return _pascals / 100;
                case (PressureUnit.StandardAtmosphere):
                    return _pascals / 101325;
                case (PressureUnit.Bar):
                    return _pascals / 100000;
                default:
                    return -1;
            }
        }

        public double InchesOfMercury
        {
            get
            {
                return GetPressue(PressureUnit.InchesOfMercury);
            }
            set
            {
                UpdatePressure(value, PressureUnit.InchesOfMercury);
            }
        }

        public double MillimetersOfMercury
        {
            get
            {
                return GetPressue(PressureUnit.MillimetersOfMercury);
            }
            set
            {
                UpdatePressure(value, PressureUnit.MillimetersOfMercury);
            }
        }

        public double MilliBar
        {
            get
            {
                return GetPressue(PressureUnit.MilliBars);
            }
            set
            {
                UpdatePressure(value, PressureUnit.MilliBars);
            }
        }

        public double StandardAtmosphere
        {
            get
            {
                return GetPressue(PressureUnit.StandardAtmosphere);
            }
            set
            {
                UpdatePressure(value, PressureUnit.StandardAtmosphere);
            }
        }

        public double Bar
        {
            get
            {
                return GetPressue(PressureUnit.Bar);
            }
            set
            {
                UpdatePressure(value, PressureUnit.Bar);
            }
        }

        /// <summary>
        /// Computes h = (1 - (p/p0)^(1/5.2558797)) / 6.8755856e-6 in feet, since Pow(10,
        /// Log10(x)/n) equals x^(1/n). For example, p equal to p0 gives 0 ft, and p/p0 = 0.5 gives
        /// about 18,000 ft.
        /// </summary>
        public Distance ToAltitude(Pressure pressureSeaLevel)
        {
            return new Distance((float)((Math.Pow(10, Math.Log10(this.MilliBar / pressureSeaLevel.MilliBar) / 5.2558797) - 1) / -6.8755856e-6), DistanceUnit.Feet);
        }

        /// <summary>
        /// Measures the altitude from the standard 1013.25 mbar.
        /// </summary>
        public Distance ToAltitude()
        {
            return ToAltitude(Pressure.InternationalStandardAtmosphere);
        }

        /// <summary>
        /// Computes p = p0 * (1 - 6.87535e-6 * h)^5.2561 with h in feet, so 0 ft returns the
        /// surface pressure. Its constants differ slightly from the ones in ToAltitude, so a round
        /// trip may not give back exactly the starting value.
        /// </summary>
        public static Pressure FromAltitude(Pressure surfacePressure, Distance altitude)
        {
            return new Pressure( surfacePressure.MilliBar * (Math.Pow(1 - 6.87535e-6 * altitude.Feet, 5.2561)), PressureUnit.MilliBars);
        }

        /// <summary>
        /// Uses the standard 1013.25 mbar as the surface pressure.
        /// </summary>
        public static Pressure FromAltitude(Distance altitude)
        {
            return FromAltitude(InternationalStandardAtmosphere, altitude);
        }

    }
}
