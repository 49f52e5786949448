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

        #pragma warning disable 0465
        // Evaluation of y from x using table lookup and line interpolation
        public double Evaluate(double value)
        {
            // The cast truncates toward zero, so negative non-integer values map to the node above
            // rather than below.
            int index = (int)(value / delta);

            index += this.zeroIndex;
            // For values smaller than the zeroIndex, we use the
            // function's first value
            if (index < 0)
                return (table[0]);

            double deltaY = (double)(table[index + 1] - table[index]);
            // Offset from the node: (index - zeroIndex) * delta is the x of that table entry.
            double deltaX = value - (index - zeroIndex) * delta;
            double actualY = (double)table[index];

            return ((deltaY / delta) * deltaX + actualY);
        }
        #pragma warning restore 0465

        // Derivation of dy/dx
        public double Derive(double value)
        {
            int index = (int)(value / delta);
            index += this.zeroIndex;
            return ((table[index + 1] - table[index]) / (double)delta);
        }
    }
}
