using Velsarix.Projects.Temperature.TC.Utils;

namespace Velsarix.Infrared
{
    /// <summary>
    /// Solves the radiation balance (see RadiationBalance) for a temperature in °C.
    /// </summary>
    public class TemperatureCalculationService
    {
        /// <summary>
        /// Temperature the thermometer shows: Tt⁴ = (εs·Ts⁴ + (εt−εs)·Ta⁴) / εt.
        /// </summary>
        public ServiceResult<Value> CalculateThermometerTemperature(Value sourceTemp, Value ambientTemp, Value sourceEmissivity, Value thermometerEmissivity)
        {
            double es = sourceEmissivity.Amount, et = thermometerEmissivity.Amount;
            return RadiationBalance.Temperature((es * RadiationBalance.Power4(sourceTemp) + (et - es) * RadiationBalance.Power4(ambientTemp)) / et);
        }

        /// <summary>
        /// Temperature of the source: Ts⁴ = (εt·Tt⁴ + (εs−εt)·Ta⁴) / εs.
        /// </summary>
        public ServiceResult<Value> CalculateSourceTemperature(Value thermometerTemp, Value ambientTemp, Value sourceEmissivity, Value thermometerEmissivity)
        {
            double es = sourceEmissivity.Amount, et = thermometerEmissivity.Amount;
            return RadiationBalance.Temperature((et * RadiationBalance.Power4(thermometerTemp) + (es - et) * RadiationBalance.Power4(ambientTemp)) / es);
        }
    }
}
