using System;

namespace ZenleBex
{
    public static class NumericHelper
    {
        public static string ForceDecimalAsDot(string value)
        {
            return value.Replace(",", ".");
        }

        public static string CheckStringForDecimalSeparator(string value)
        {
            string decimalSeparator = System.Globalization.CultureInfo.CurrentUICulture.NumberFormat.NumberDecimalSeparator;

            if (decimalSeparator == ",") return value.Replace(".", ",");
            else return value;
        }


    }
}
