/*
 * Evaluates a function made of linear pieces, each bound to an IRange. The constructor checks that
 * the ranges, in the dictionary's enumeration order, ascend and touch end to end, and it records
 * the outer bounds. Evaluate picks the first range holding x. Outside all ranges it either clamps
 * to the nearest bound or extends the end piece.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velsarix.Advanced.MathLibrary
{
    public class PiceWiseContinuousLinearFunction : Function
    {
        private IDictionary<IRange, LinearFunction> functions;
        private double minValue;
        private double maxValue;
        private bool extrapolateLower;
        private bool extrapolateUpper;

        public PiceWiseContinuousLinearFunction(IDictionary<IRange, LinearFunction> functions)
            : this(functions, false, false)
        {
        }

        /// <summary>
        /// The upper extrapolation flag comes before the lower one in this parameter list.
        /// </summary>
        public PiceWiseContinuousLinearFunction(IDictionary<IRange, LinearFunction> functions,
            bool extrapolateUpper, bool extrapolateLower)
        {
            this.functions = functions;
            this.extrapolateLower = extrapolateLower;
            this.extrapolateUpper = extrapolateUpper;
            ValidateFunctions();
        }

        private void ValidateFunctions()
        {
            var keys = functions.Keys;
            var values = new double[2 * keys.Count];

            AreFunctionsOrdered(keys, values);

            AreFunctionsContinuous(values);

            // These outer bounds drive Evaluate's fallback; an empty dictionary makes Min throw
            // InvalidOperationException.
            minValue = values.Min();
            maxValue = values.Max();
        }

        public override double Evaluate(double x)
        {
            // At a shared bound both neighbours match within tolerance, so the piece enumerated
            // first wins. Without extrapolation, an end piece is evaluated at the bound, which
            // gives a constant value beyond it.
            var key = functions.FirstOrDefault(z => z.Key.IsOutOfRange(x) == false).Key;
            if (key == null)
            {
                if (x < minValue)
                {
                    key = functions.FirstOrDefault(z => z.Key.IsOutOfRange(minValue) == false).Key;
                    return functions[key].Evaluate(extrapolateLower ? x : minValue);
                }

                if (x > maxValue)
                {
                    key = functions.FirstOrDefault(z => z.Key.IsOutOfRange(maxValue) == false).Key;
                    return functions[key].Evaluate(extrapolateUpper ? x : maxValue);
                }
            }

            return functions[key].Evaluate(x);
        }

        public override double Derive(double x)
        {
            throw new NotSupportedException();
        }

        public override double Inverse(double y)
        {
            throw new NotSupportedException();
        }

        private void AreFunctionsOrdered(ICollection<IRange> keys, double[] values)
        {
            int i = 0;
            foreach (var range in keys)
            {
                values[i++] = range.LowerValue;
                values[i++] = range.UpperValue;
            }

            var orderedValues = values.OrderBy(d => d);

            // Each range writes its lower then upper bound, so the array must already be sorted;
            // ranges [0,1] and [1,3] give 0,1,1,3 and pass.
            if (!values.SequenceEqual(orderedValues))
                throw new Exception("function_is_out_of_order");
        }

        private static void AreFunctionsContinuous(double[] values)
        {
            for (int i = 0; i < values.Length - 1; i++)
            {
                // Odd indices hold upper bounds, and each must exactly equal the next range's
                // lower bound; only the intervals are checked, not the function values at the
                // joints.
                if ((i % 2) == 1)
                {
                    if (values[i] != values[i + 1])
                        throw new Exception("functions_in_not_continuous");
                }
            }
        }
    }
}
