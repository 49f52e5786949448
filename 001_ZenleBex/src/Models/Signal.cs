/*
 * An immutable pair of a value string and its symbol, both set only by the constructor.
 */
namespace ZenleBex.Models
{
    public class Signal
    {
        public string Value { get; private set; }

        public string Symbol { get; private set; }

        public Signal(string value, string symbol)
        {
            this.Value = value;
            this.Symbol = symbol;
        }
    }
}
