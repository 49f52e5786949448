/*
 * Contract for a function that is evaluated, differentiated and inverted.
 */
namespace Velsarix.Advanced.MathLibrary
{
    public interface IFunction
    {
        double Evaluate(double x);
        double Derive(double x);
        double Inverse(double y);
    }
}
