/*
 * Internal conversion contract: a settable coefficient array, methods turning temperature into mV,
 * mV into temperature and temperature into a Seebeck coefficient, plus the same naming, scale and
 * limit metadata ITC exposes.
 */
using Velsarix.Advanced.MathLibrary;

namespace Velsarix.Projects.Temperature.TC.Interfaces
{
    internal interface ITCConverter
    {
        #region #Properties

        string ConstructorString { get; }
        string Name { get; }
        string[] Scales { get; }
        int DecimalPlaces { get; }
        IRange TemperatureLimits { get; }
        double[] Coefficients { get; set; }

        #endregion


        #region #Methods

        double ConvertFromTemperatureTomV(double temperature);
        double ConvertFrommVToTemperature(double mV);
        double CalculateSeebeckCoefficient(double temperature);

        #endregion
    }
}
