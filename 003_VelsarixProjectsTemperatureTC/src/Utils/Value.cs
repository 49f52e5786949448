/*
 * Holds a number with an optional unit, built either from text such as "12,5 mV" or from a double
 * and a symbol. The string constructor turns a decimal comma into a dot, parses with the invariant
 * culture, and stores amount and unit through LoadArguments, as the numeric constructors do. The
 * ToString overloads print the amount with a fixed number of decimals followed by the unit, and
 * Equals compares amount and unit exactly.
 */
using System;
using System.Globalization;
using System.Linq;

namespace Velsarix.Projects.Temperature.TC.Utils
{
    /// <summary>
    /// Stellt einen Wert mit Einheit dar.
    /// </summary>
    public class Value
    {
        public Value(string value)
        {
            try
            {
                // Split on single spaces: "12,5 mV" gives amount and unit, "12,5" gives the amount
                // alone; more parts, as with two spaces, are rejected.
                string[] parts = SplitStringInArray(value);
                if (parts.Length == 2)
                    LoadArguments(double.Parse(parts[0].Replace(',','.'),CultureInfo.InvariantCulture), parts[1]);
                else
                {
                    // A lone "-" means zero; Unit is left null here instead of empty.
                    if (parts.Length == 1 && parts[0] == "-")
                        Amount = 0;
                    else
                        LoadArguments(double.Parse(parts.Single().Replace(',', '.'), CultureInfo.InvariantCulture), string.Empty);
                }
            }
            catch (Exception)
            {
                // Null, empty, unparsable or over-split input all end here, and the original
                // exception is dropped.
                throw new ArgumentException("value_must_be_a_number_plus_unit");
            }
        }

        public Value(double amount) : this(amount, string.Empty) { }

        public Value(double amount, string symbol)
        {
            LoadArguments(amount, symbol);
        }

        private double amountValue;
        public double Amount { get { return amountValue; } private set { amountValue = value; } }
        private string unitValue;
        public string Unit { get { return unitValue; } private set { unitValue = value; } }

        private string[] SplitStringInArray(string value)
        {
            return value.Split(' ');
        }

        private void LoadArguments(double amount, string unit)
        {
            Amount = amount;
            Unit = unit;
        }

        public string ToString(int decimalPlaces)
        {
            // Formats with the current culture: 12.5 with 2 places and "mV" gives "12.50 mV" where
            // that culture uses a dot. Trim removes the trailing space when Unit is empty.
            return string.Format("{0} {1}", this.Amount.ToString("F" + decimalPlaces), this.Unit).Trim();
        }

        public string ToString(int decimalPlaces, CultureInfo cultureInfo)
        {
            return string.Format("{0} {1}", this.Amount.ToString("F" + decimalPlaces, cultureInfo), this.Unit).Trim();
        }

        public override bool Equals(object obj)
        {
            Value other = obj as Value;
            // Amounts are compared with exact double equality, so 0.1 + 0.2 does not equal 0.3.
            return other != null && other.Amount == Amount && other.Unit == Unit;
        }
    }
}
