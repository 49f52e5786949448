/*
 * Inverts an ascending table of y samples taken at x = initialValue + i * delta. It returns the x
 * for a given y by binary search and linear interpolation; Derive always returns 0.
 */
using System.Linq;

namespace Velsarix.Advanced.MathLibrary
{
    public class TableFunctionInverse : IMathFunction
    {
        private double[] table;
        private double initialValue;
        private double delta;

        public TableFunctionInverse(double[] table, double initialValue, double delta)
        {
            this.table = table;
            this.initialValue = initialValue;
            this.delta = delta;
        }

        // Evaluation of y from x using table lookup
        public double Evaluate(double value)
        {
            int mid;
            int lowerBound = 0;
            int upperBound = table.Length - 1;
            while ((upperBound - lowerBound) > 1)
            {
                mid = (lowerBound + upperBound) >> 1;
                if (table[mid] < value)
                    lowerBound = mid;
                else
                    upperBound = mid;
            }
            // For table {0,10,20}, initialValue 5, delta 2 and value 15, the search ends with
            // lowerBound 1 and fraction 0.5, giving 8. Values past either end are extended along
            // the first or last segment.
            return (initialValue + delta * (lowerBound + ((value - table[lowerBound]) / (table[lowerBound + 1] - table[lowerBound]))));
        }

        // Derivation of dy/dx
        public double Derive(double value)
        {
            return (0);
        }
    }
}
