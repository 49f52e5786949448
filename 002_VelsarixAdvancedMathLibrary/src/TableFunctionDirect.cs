using System;
using System.Linq;

namespace Velsarix.Advanced.MathLibrary
{
    /// <summary>
    /// Evenly spaced table: entry i holds the function at (i - zeroIndex) * delta.
    /// </summary>
    public class TableFunctionDirect : IMathFunction
    {
        private double[] table;
        private double initialValue;
        private double delta;
        private int zeroIndex;

        public TableFunctionDirect(double[] table, double initialValue, double delta, int zeroIndex)
        {
            this.table = table;
            this.initialValue = initialValue;
            this.delta = delta;
            this.zeroIndex = zeroIndex;
        }

        // Evaluation of y from x using table lookup and line interpolation
        public double Evaluate(double value)
        {
            // Floor takes the node below, negative values included.
            int index = (int)Math.Floor(value / delta);

            index += this.zeroIndex;
            // For values smaller than the zeroIndex, we use the
            // function's first value
            if (index < 0)
                return (table[0]);
            // From the last entry on, the function's last value
            if (index >= table.Length - 1)
                return (table[table.Length - 1]);

            double deltaY = table[index + 1] - table[index];
            // Offset from the node: (index - zeroIndex) * delta is the x of that table entry.
            double deltaX = value - (index - zeroIndex) * delta;
            double actualY = table[index];

            return ((deltaY / delta) * deltaX + actualY);
        }

        // Derivation of dy/dx
        public double Derive(double value)
        {
            int index = (int)Math.Floor(value / delta);
            index += this.zeroIndex;
            // Outside the table, the slope of the nearest end interval
            index = Math.Max(0, Math.Min(index, table.Length - 2));
            return ((table[index + 1] - table[index]) / delta);
        }
    }
}
