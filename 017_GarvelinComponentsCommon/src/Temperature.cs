/*
 * Stores a temperature in Celsius and converts Fahrenheit on the way in and on the way out.
 */
namespace Garvelin.Components.Common
{
	public class Temperature
	{
		float celcius;
		public Temperature (float temp, TemperatureUnit type)
		{
            // Only Celsius and Fahrenheit set the field, so any other unit leaves it at 0.
            if (type == TemperatureUnit.Celsius)
                celcius = temp;
			if (type == TemperatureUnit.Fahrenheit)
				celcius = convertToCelsius(temp);
			
		}

		float convertToCelsius(float fahrenheit)
		{
			return ((fahrenheit - 32) * (5f / 9));
		}

		float convertToFahrenheit(float celsius)
		{
			// Worked through left to right, 100 C gives 900, then 180, then 212 F.
			return (celsius * 9/5 + 32);	
		}

		public float Celsius
		{
			get{ return celcius; } 
			set{ celcius = value;}
		}

		public float Fahrenheit
		{
			get{ return convertToFahrenheit (celcius); }
			set{ celcius = convertToCelsius (value); }
		}
	}
}
