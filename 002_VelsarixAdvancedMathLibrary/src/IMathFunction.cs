/*
 * Contract for a function that is evaluated and differentiated, without inverse.
 */
namespace Velsarix.Advanced.MathLibrary
{
    public interface IMathFunction
    {
        double Evaluate(double value);
        double Derive(double value);
    }
}
