/*
 * Declares an empty class with no members in the chart namespace.
 */
namespace ZenleBex.Chart
{
    class ChartConfigModel
    {
    }
}
