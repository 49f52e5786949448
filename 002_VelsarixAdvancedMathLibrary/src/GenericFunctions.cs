using System;

namespace Velsarix.Advanced.MathLibrary
{
    public static class GenericFunctions
    {
        /// <summary>
        /// Solves the newton raphson.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="initialApproximation">The initial approximation.</param>
        /// <param name="fx">The fx.</param>
        /// <param name="dfx">The DFX.</param>
        /// <param name="maxIterations">The max iterations.</param>
        /// <param name="precision">The precision.</param>
        public static double SolveNewtonRaphson(double x, double initialApproximation, Func<double, double> fx, Func<double, double> dfx, int maxIterations, double precision)
        {
            double xn = initialApproximation;
            double xnp, d;

            int i = 0;
            do
            {
                xnp = xn;

                d = fx(xnp);

                double dPrime = dfx(xnp);

                // This makes the update a Newton step on fx(r) - x rather than on fx itself.
                d -= x;

                // If dPrime is zero the step gives infinity or NaN, and a NaN step ends the loop
                // because NaN > precision is false.
                xn = xnp - d / dPrime;

                d = xn - xnp;
                if (d < 0)
                    d = -d;


            } while (++i <= maxIterations && d > precision);

            return xn;
        }

        /// <summary>
        /// Gets the inverse.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="yMax">The y max.</param>
        /// <param name="yMin">The y min.</param>
        /// <param name="fx">The fx.</param>
        /// <param name="maxIterations">The max iterations.</param>
        /// <param name="precision">The precision.</param>
        public static double SolveBissectionMethod(double x, double yMax, double yMin, Func<double, double> fx, int maxIterations, double precision)
        {
            double yMed;
            double phi;

            int i = 0;
            do
            {
                yMed = 0.5 * (yMax + yMin);
                phi = fx(yMed);

                if (x > phi)
                    yMin = yMed;
                else
                    yMax = yMed;

            } while (
                (++i <= maxIterations) && ((yMax - yMin) > precision));

            // Returns the last midpoint evaluated, which can lie up to half the final bracket
            // width from the bracket.
            return yMed;
        }

        /// <summary>
        /// Derives the function.
        /// </summary>
        /// <param name="fx">The fx.</param>
        /// <param name="value">The value.</param>
        /// <param name="precision">The precision.</param>
        public static double DeriveFunction(Func<double, double> fx, double value, double precision)
        {
            var xh = value + precision;
            var xl = value - precision;
            var yh = fx(xh);
            var yl = fx(xl);

            // Central difference over 2*precision.
            return (yh - yl) / (xh - xl);
        }
    }
}
