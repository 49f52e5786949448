/*
 * Lets the tolerance used in comparisons be set on an object.
 */
namespace Velsarix.Advanced.MathLibrary
{
    public interface IDouble
    {
        void SetTolerance(double input);
    }
}
