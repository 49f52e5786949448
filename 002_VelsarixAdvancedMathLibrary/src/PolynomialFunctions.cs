using System;
using System.Linq;

namespace Velsarix.Advanced.MathLibrary
{
    /// <summary>
    /// Contains computing polynomial methods.
    /// </summary>
    public static class PolynomialFunctions
    {
        /// <summary>
        /// Solves the polynomial.
        /// </summary>
        /// <param name="coefficients">The coefficients.</param>
        /// <param name="value">The value.</param>
        public static float SolvePoly(float[] coefficients, float value)
        {
            // Horner evaluation. Coefficients are in ascending power order, so they are reversed
            // to start from the highest power. An empty array throws.
            return coefficients.Reverse().Aggregate((accumulator, coefficient) => accumulator * value + coefficient);
        }

        /// <summary>
        /// Solves the polynomial.
        /// </summary>
        /// <param name="coefficients">The coefficients.</param>
        /// <param name="value">The value.</param>
        public static double SolvePoly(double[] coefficients, double value)
        {
            return coefficients.Reverse().Aggregate((accumulator, coefficient) => accumulator * value + coefficient);
        }

        /// <summary>
        /// Gets the derived polynomial.
        /// </summary>
        /// <param name="coefficients">The coefficients.</param>
        public static double[] DerivePoly(double[] coefficients)
        {
            // The result is one element shorter. Example: {1, 2, 3}, i.e. 1 + 2x + 3x^2, gives {2,
            // 6}. An empty input throws.
            var newCoefficients = new double[coefficients.Length-1];
            var i = 0;
            var j = 1;
            while (i < newCoefficients.Length)
            {
                newCoefficients[i] = j * coefficients[j];
                i++;
                j++;
            }
            return newCoefficients;
        }

        /// <summary>
        /// Solves the quadratic equation.
        /// </summary>
        /// <param name="a">a.</param>
        /// <param name="b">b.</param>
        /// <param name="c">c.</param>
        /// <returns>Solution to the quadractic equation.</returns>
        public static double[] SolveQuadraticEquation(double a, double b, double c)
        {
            // With a = 0 the equation is linear and the formula would divide by zero.
            if (a == 0)
            {
                throw new ArgumentException("a must be different of zero");
            }

            var delta = CalculateDelta(a, b, c);
            // A negative discriminant is clamped to zero, so complex roots come back as the real
            // part -b/2a in both slots.
            if (delta < 0)
                delta = 0;

            var result = new double[2];

            var sqrtDelta = Math.Sqrt(delta);
            // Result[0] is the root using +sqrt(delta); with a > 0 it is the larger one. Example:
            // a=1, b=-3, c=2 gives {2, 1}.
            result[0] = (-b + sqrtDelta) / (2 * a);
            result[1] = (-b - sqrtDelta) / (2 * a);
            return result;
        }

        /// <summary>
        /// Calculates the delta.
        /// </summary>
        /// <param name="a">a.</param>
        /// <param name="b">b.</param>
        /// <param name="c">c.</param>
        private static double CalculateDelta(double a, double b, double c)
        {
            return b * b - 4 * a * c;
        }

    }
}
