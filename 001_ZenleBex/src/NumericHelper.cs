/*
 * Adjusts decimal marks in numeric strings: commas become dots for output, and dots become commas
 * only under a comma-decimal culture, so current-culture parsing reads dot input correctly.
 */
using System;

namespace ZenleBex
{
    public static class NumericHelper
    {
        public static string ForceDecimalAsDot(this string value)
        {
            return value.Replace(",", ".");
        }

        public static string CheckStringForDecimalSeparator(this string value)
        {
            string decimalSeparator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;

            if (decimalSeparator == ",") return value.Replace(".", ",");
            else return value;
        }


    }
}
