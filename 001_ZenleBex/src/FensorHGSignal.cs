/*
 * Holds humidity and temperature readings, plus a requested humidity set over HTTP.
 */
namespace ZenleBex
{
    internal class FensorHGSignal
    {
        internal double RH { get; set; }
        internal double Temperature { get; set; }
        internal double NewRH { get; set; }
    }
}
