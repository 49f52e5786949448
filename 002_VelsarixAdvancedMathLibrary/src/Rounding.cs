/*
 * Rounds doubles to a number of significant figures and gives the step size that a precision
 * allows at a value's magnitude.
 */
using System;

namespace Velsarix.Advanced.MathLibrary
{
    public static class Rounding
    {
        private const int NUMBER_OF_SIGNIFICANT_FIGURES_OF_FLOAT = 7;
        private const int NUMBER_OF_SIGNIFICANT_FIGURES_OF_DOUBLE = 15;

        public static double RoundTo(this double input, int significantFigures)
        {
            if (input == 0)
                return 0.0;

            // d is the power of ten just above |input|, so input/d lies in [0.1, 1); for 1234.5
            // and 3 figures, d = 10000, 0.12345 rounds to 0.123, giving 1230.
            double d = Math.Pow(10d, Math.Floor(Math.Log10(Math.Abs(input))) + 1.0);
            return (d * Math.Round(input / d, significantFigures));
        }

        public static double GetEffectivePrecision(this double input, int significantFigures)
        {
            // Zero counts as having no integer digits; for 123.4 and 7 figures, 3 digits leave 4
            // decimals, giving 1e-4.
            int numberOfDigits = 1 + (Math.Abs(input) != 0 ? Convert.ToInt32(Math.Floor(Math.Log10(Math.Abs(input)))) : -1);
            int valuesAfterDot = significantFigures - numberOfDigits;
            return 1.0 / Math.Pow(10.0, valuesAfterDot);
        }

        public static double GetEffectivePrecision(this float input, int significantFigures)
        {
            int numberOfDigits = 1 + (Math.Abs(input) != 0 ? Convert.ToInt32(Math.Floor(Math.Log10(Math.Abs(input)))) : -1);
            int valuesAfterDot = significantFigures - numberOfDigits;
            return 1.0 / Math.Pow(10.0, valuesAfterDot);
        }
    }
}
