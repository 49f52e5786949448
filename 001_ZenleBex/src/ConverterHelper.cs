/*
 * Converts a value between two units through the UnitConverter given to the constructor, and
 * formats the result to seven significant figures. Calculate converts, works out the decimal count
 * from the result's size, and prints it in fixed-point format. It returns "NaN" if any step
 * throws.
 */
using System;
using System.Collections.Generic;
using Android.Content.Res;
using Android.Webkit;
using Velsarix.Calibrators.SignalConfiguration;
using Velsarix.Advanced.MathLibrary;

namespace ZenleBex
{
    class ConverterHelper
    {
        private List<string> _convertedValues = new List<string>();
        private string _quantity;
        private const int NUMBER_OF_SIGNIFICANT_FIGURES = 7;
        private string[] units;
        private UnitConverter _unitConverter;

        public ConverterHelper(string[] units, UnitConverter unitConverter)
        {
            this.units = units;
            _unitConverter = unitConverter;
        }

        internal string Calculate(double convertValue, string from, string to)
        {
            try
            {
                double number = ConvertUnit(convertValue, to, from);

                double decimals = CalculateNumDecimalsBySignificantFigures(number);

                // Large results need no decimals: 12345678 gives 6 - 7 = -1, which is clamped to 0
                // because a negative "F" precision is not allowed.
                if (decimals < 0)
                {
                    decimals = 0;
                }


                return number.ToString("F" + decimals);
            }
            catch (Exception)
            {
                return "NaN";
                
            }
            
            
        }

        /// <summary>
        /// The decimal count is 6 minus the value's power of ten. For 1234.5, floor(log10) is 3,
        /// giving 3 decimals and "1234.500". Zero has no logarithm, so it is treated as power 0 and
        /// gets 6 decimals.
        /// </summary>
        private static double CalculateNumDecimalsBySignificantFigures(double convertedValue)
        {
            return NUMBER_OF_SIGNIFICANT_FIGURES - 1 - (convertedValue == 0 ? 0 : Math.Floor(Math.Log10(Math.Abs(convertedValue))));
        }

        private double ConvertUnit(double convertValue, string to, string from)
        {
            return _unitConverter.CalculateBetween(from, to, convertValue.RoundTo(NUMBER_OF_SIGNIFICANT_FIGURES));
        }
    }
}
