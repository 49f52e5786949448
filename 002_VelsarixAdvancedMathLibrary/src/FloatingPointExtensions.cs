/*
 * Compares doubles with a tolerance: IsEqual decides closeness, and the ordering helpers accept a
 * strict comparison only when the values are not close, so near-equal values are neither greater
 * nor less than each other.
 */
using System;

namespace Velsarix.Advanced.MathLibrary
{
    /// <summary>
    /// Class to treat double precision error when using doubles.
    /// </summary>
    public static class FloatingPointExtensions
    {
        public static bool IsEqual(this double a, double b, double epsilon)
        {
            if (a == b)
                return true;

            double absA = Math.Abs(a);
            double absB = Math.Abs(b);
            double diff = Math.Abs(a - b);

            // When the product is zero, as when either value is zero, a relative test cannot work,
            // so the absolute difference is used instead.
            if (a * b == 0)
            {
                return diff < epsilon;
            }
            else
            {
                // Otherwise the difference is scaled by the summed magnitudes: 1 and 1.000001 give
                // about 1e-6 / 2 = 5e-7, below 1e-5, so they count as equal.
                return Math.Min(diff, double.MaxValue) / Math.Min(absA + absB, double.MaxValue) < epsilon;
            }
        }

        public static bool IsGreaterThan(this double a, double b, double epsilon = 1e-05)
        {
            return (!a.IsEqual(b, epsilon) && (a > b));
        }

        public static bool IsLessThan(this double a, double b, double epsilon = 1e-05)
        {
            return (!a.IsEqual(b, epsilon) && (a < b));
        }

        public static bool IsGreaterOrEqualThan(this double a, double b, double epsilon)
        {
            return a.IsEqual(b, epsilon) || (a > b);
        }

        public static bool IsLessOrEqualThan(this double a, double b, double epsilon = 1e-05)
        {
            return a.IsEqual(b, epsilon) || (a < b);
        }    
    }
}
