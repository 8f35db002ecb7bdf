/*
 * Stores a temperature only in Celsius and converts on every access, so either property can be
 * read or set and both stay in step.
 */
namespace PRITEDEX.Freedom.Domain
{
    public class Temperature
    {
        private float celcius;

        public Temperature(float temp, TemperatureUnit type)
        {
            // Any unit other than these two cases leaves the value at its default of 0 °C.
            switch (type)
            {
                case TemperatureUnit.Celsius:
                    celcius = temp;
                    break;

                case TemperatureUnit.Fahrenheit:
                    celcius = convertToCelsius(temp);
                    break;
            }
        }

        private float convertToCelsius(float fahrenheit)
        {
            // For example, 212 °F gives (212 − 32) × 5/9 = 100 °C. The float literals matter here,
            // because integer 5 / 9 would be 0.
            return (fahrenheit - 32) * (5f / 9f);
        }

        private float convertToFahrenheit(float celsius)
        {
            // For example, 100 °C gives 100 × 9 / 5 + 32 = 212 °F.
            return celsius * 9f / 5f + 32;
        }

        /// <summary>
        /// Temperature in Celsius
        /// </summary>
        public float Celsius
        {
            get
            {
                return celcius;
            }
            set
            {
                celcius = value;
            }
        }

        /// <summary>
        /// Temperature in Fahrenheit
        /// </summary>
        public float Fahrenheit
        {
            get
            {
                return convertToFahrenheit(celcius);
            }
            set
            {
                celcius = convertToCelsius(value);
            }
        }
    }
}
