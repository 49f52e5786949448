using Velsarix.Projects.Temperature.TC.Utils;

namespace Velsarix.Infrared
{
    /// <summary>
    /// Solves the radiation balance (see RadiationBalance) for an emissivity.
    /// </summary>
    public class EmissivityCalculationService
    {
        /// <summary>
        /// Emissivity the thermometer must be set to: εt = εs·(Ts⁴ − Ta⁴) / (Tt⁴ − Ta⁴).
        /// </summary>
        public ServiceResult<Value> CalculateThermometerEmissivity(Value thermometerTemp, Value sourceTemp, Value ambientTemp, Value sourceEmissivity)
        {
            double ta4 = RadiationBalance.Power4(ambientTemp);
            return RadiationBalance.Result(sourceEmissivity.Amount * (RadiationBalance.Power4(sourceTemp) - ta4) / (RadiationBalance.Power4(thermometerTemp) - ta4), string.Empty);
        }

        /// <summary>
        /// Emissivity of the source: εs = εt·(Tt⁴ − Ta⁴) / (Ts⁴ − Ta⁴).
        /// </summary>
        public ServiceResult<Value> CalculateSourceEmissivity(Value thermometerTemp, Value sourceTemp, Value ambientTemp, Value thermometerEmissivity)
        {
            double ta4 = RadiationBalance.Power4(ambientTemp);
            return RadiationBalance.Result(thermometerEmissivity.Amount * (RadiationBalance.Power4(thermometerTemp) - ta4) / (RadiationBalance.Power4(sourceTemp) - ta4), string.Empty);
        }
    }
}
