using System;
using Velsarix.Projects.Temperature.TC.Utils;

namespace Velsarix.Infrared
{
    /// <summary>
    /// Total-radiation balance of a radiation thermometer set to emissivity εt that sees a source
    /// at Ts with emissivity εs in surroundings at Ta:
    /// εs·Ts⁴ + (1−εs)·Ta⁴ = εt·Tt⁴ + (1−εt)·Ta⁴. Temperatures are in °C and computed in kelvin.
    /// </summary>
    internal static class RadiationBalance
    {
        internal const double KELVIN = 273.15;

        /// <summary>
        /// Fourth power of a temperature in °C, taken in kelvin.
        /// </summary>
        internal static double Power4(Value celsius)
        {
            return Math.Pow(celsius.Amount + KELVIN, 4);
        }

        /// <summary>
        /// Temperature in °C whose fourth power in kelvin is kelvin4; no real root (kelvin4
        /// negative) gives Success = false.
        /// </summary>
        internal static ServiceResult<Value> Temperature(double kelvin4)
        {
            return Result(Math.Pow(kelvin4, 0.25) - KELVIN, "°C");
        }

        /// <summary>
        /// A result that is not a finite number (no real solution, or a division by zero) gives
        /// Success = false and no value.
        /// </summary>
        internal static ServiceResult<Value> Result(double amount, string unit)
        {
            if (double.IsNaN(amount) || double.IsInfinity(amount))
                return new ServiceResult<Value>(false, "no_solution", null);
            return new ServiceResult<Value>(true, string.Empty, new Value(amount, unit));
        }
    }
}
