/*
 * Base for the type U thermocouple: fixes the span at -200 to 600 °C with one decimal place. It
 * converts emf to temperature with a single evaluation of InverseFunction, which a derived class
 * must set.
 */
using Velsarix.Projects.Temperature.TC.Classes.Sensors.BaseClasses.Converters;
using Velsarix.Advanced.MathLibrary;

namespace Velsarix.Projects.Temperature.TC.Classes.Sensors.BaseClasses.Thermocouple_Types
{
	internal abstract class TCU: TCConverter
	{
		private int DECIMAL_PLACES = 1;
		protected const double LOWER_TEMPERATURE = -200;
		protected const double UPPER_TEMPERATURE = 600;
		
		public override double ConvertFrommVToTemperature(double mV)
		{
			return InverseFunction.Evaluate(mV);
		}
		
		protected TCU()
		{
			TemperatureLimits = new Range(LOWER_TEMPERATURE, UPPER_TEMPERATURE);
			_decimalPlaces = DECIMAL_PLACES;
		}
	}
}
