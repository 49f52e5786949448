/*
 * Describes a thermocouple with settable mV, Temperature and CJC; the service assigns CJC, then mV
 * or Temperature, and reads the other back.
 */
using Velsarix.Advanced.MathLibrary;

namespace Velsarix.Projects.Temperature.TC.Interfaces
{
    public interface ITC
    {
        #region #Properties

        string ConstructorString { get; }
        string Name { get; }
        string[] Scales { get; }
        int DecimalPlaces { get; }
        double mV { get; set; }
        double Temperature { get; set; }
        double CJC { get; set; }
        double duVdT { get; }
        IRange TemperatureLimits { get; }

        #endregion
    }
}
