/*
 * Closed interval whose construction checks and membership test use a relative tolerance, so
 * values just beyond a bound still count as inside.
 */
using System;

namespace Velsarix.Advanced.MathLibrary
{
    public class Range : IRange, IDouble
    {
        private double min;
        private double max;

        private double EPSILON = 0.0000001;

        public Range(double min, double max)
        {
            if (max.IsEqual(min, EPSILON))
                throw new ArgumentException("min_and_max_must_be_different");

            if (max.IsLessThan(min, EPSILON))
                throw new ArgumentException("max value must be greater than min value");

            this.min = min;
            this.max = max;
        }

        public void SetTolerance(double tolerance)
        {
            EPSILON = tolerance;
        }

        public double LowerValue
        {
            get { return min; }
        }

        public double UpperValue
        {
            get { return max; }
        }

        /// <summary>
        /// With the default tolerance, max 1 and input 1.0000001 differ by about 5e-8 relative, so
        /// the input is in range.
        /// </summary>
        public bool IsOutOfRange(double input)
        {
            return input.IsLessThan(min, EPSILON) || input.IsGreaterThan(max, EPSILON);
        }
    }
}
