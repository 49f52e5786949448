/*
 * Evaluates a piecewise polynomial whose coefficients are stored per range in ascending power
 * order, so index i multiplies value^i. Derivative coefficients are computed once in the
 * constructor. Evaluate and Derive share one lookup that takes the first range containing the
 * value and yields 0 when no range does.
 */
using System.Collections.Generic;
using System.Linq;

namespace Velsarix.Advanced.MathLibrary
{
    /// <summary>
    /// Represents a piecewise polynomial function - Obs.: Not continuous.
    /// </summary>
    public class PicewisePoly : IMathFunction
    {
        protected Dictionary<IRange, double[]> coefficients;
        protected Dictionary<IRange, double[]> derivedCoefficients;

        public static void AddRange(Dictionary<IRange, double[]> range, double lowerValue,
            double higherValue, double[] coefficients)
        {
            // Null arguments are ignored silently; equal or reversed bounds make the Range
            // constructor throw.
            if (range == null || coefficients == null)
                return;

            range.Add(new Range(lowerValue, higherValue), coefficients);
        }

        public PicewisePoly(Dictionary<IRange, double[]> coefficients)
        {
            this.coefficients = coefficients;
            // Computed once here, so later edits to the coefficient arrays are not reflected in
            // Derive.
            this.derivedCoefficients = DeriveFunction(coefficients);
        }

        public virtual double Evaluate(double value)
        {
            return EvaluateFunction(value, coefficients);
        }

        public virtual double Derive(double value)
        {
            return EvaluateFunction(value, derivedCoefficients);
        }

        protected virtual double EvaluateFunction(double value, Dictionary<IRange, double[]> coefficients)
        {
            var a = GetCoefficientsByValue(value, coefficients);

            if (a == null)
                return 0;

            return PolynomialFunctions.SolvePoly(a, value);
        }

        protected double[] GetCoefficientsByValue(double value,
            Dictionary<IRange, double[]> picewisePoly)
        {
            // Range keys are tested in the dictionary's enumeration order, and a null result means
            // no range contains the value.
            return picewisePoly.
                FirstOrDefault(x => x.Key.IsOutOfRange(value) == false).Value;
        }

        private Dictionary<IRange, double[]> DeriveFunction(Dictionary<IRange, double[]> picewisePoly)
        {
            var derivedCoefficients = new Dictionary<IRange, double[]>();

            foreach (var item in picewisePoly)
            {
                derivedCoefficients.Add(item.Key, PolynomialFunctions.DerivePoly(item.Value));
            }

            return derivedCoefficients;
        }
    }
}
