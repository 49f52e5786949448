/*
 * Sets the L converter's limits to -200 to 900 and one decimal place. It replaces the base
 * conversion from mV to temperature with a direct call to InverseFunction, which the derived class
 * assigns.
 */
using Velsarix.Advanced.MathLibrary;
using Velsarix.Projects.Temperature.TC.Classes.Sensors.BaseClasses.Converters;
namespace Velsarix.Projects.Temperature.TC.Classes.Sensors.BaseClasses.Thermocouple_Types
{
    internal abstract class TCL : TCConverter
    {
        protected const double LOWER_TEMPERATURE = -200.0;
        protected  const double UPPER_TEMPERATURE = 900.0;
        private int DECIMAL_PLACES = 1;


        protected TCL()
        {
            TemperatureLimits = new Range(LOWER_TEMPERATURE, UPPER_TEMPERATURE);
            _decimalPlaces = DECIMAL_PLACES;
        }

        public override double ConvertFrommVToTemperature(double mV)
        {
            return InverseFunction.Evaluate(mV);
        }
    }

}
