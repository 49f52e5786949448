/*
 * Extends the piecewise polynomial so that the range is chosen by the raw input, while the
 * polynomial is evaluated at an argument transformed by the supplied function.
 */
using System;
using System.Collections.Generic;

namespace Velsarix.Advanced.MathLibrary
{
    public class PicewisePolyWithEspecialSearchOfRange : PicewisePoly
    {
        private Func<double, double> functionToCalculateArgument;

        public PicewisePolyWithEspecialSearchOfRange(Dictionary<IRange, double[]> coefficients,
            Func<double, double> functionToCalculateArgument)
            : base(coefficients)
        {
            this.functionToCalculateArgument = functionToCalculateArgument;
        }

        public override double Evaluate(double value)
        {
            // The range comes from the raw value, not the transformed one: with g(x) = x*x, input
            // 2 selects the piece covering 2 and evaluates it at 4.
            var c = GetCoefficientsByValue(value, coefficients);

            if (c == null)
                return 0;

            var v = functionToCalculateArgument(value);

            return PolynomialFunctions.SolvePoly(c, v);
        }

        public override double Derive(double value)
        {
            var c = GetCoefficientsByValue(value, derivedCoefficients);

            if (c == null)
                return 0;

            // Chain rule: p'(g(x)) * g'(x), with g' taken as a central difference.
            var v = functionToCalculateArgument(value);

            return PolynomialFunctions.SolvePoly(c, v) * GenericFunctions.DeriveFunction(functionToCalculateArgument, value, 1e-3);
        }
    }
}
