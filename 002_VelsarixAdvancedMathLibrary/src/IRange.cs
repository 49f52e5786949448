/*
 * Interval with readable bounds and a test for values outside it.
 */
namespace Velsarix.Advanced.MathLibrary
{
    public interface IRange
    {
        double LowerValue { get; }
        double UpperValue { get; }

        bool IsOutOfRange(double input);
    }
}
