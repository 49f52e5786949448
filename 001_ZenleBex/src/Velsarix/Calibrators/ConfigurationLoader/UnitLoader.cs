using System;
using System.Collections.Generic;
using System.Linq;

namespace Velsarix.Calibrators.ConfigurationLoader
{
    /// <summary>
    /// Unit tables of the quantities "Pressure" (base Pa) and "Temperature" (base °C). Each unit
    /// has an ID, a symbol and its conversions to and from the base unit. The first unit of a
    /// table is its base.
    /// </summary>
    public static class UnitLoader
    {
        private class Unit
        {
            public string ID;
            public string Symbol;
            public Func<double, double> ToBase;
            public Func<double, double> FromBase;
        }

        private static Unit Linear(string id, string symbol, double factor)
        {
            return new Unit { ID = id, Symbol = symbol, ToBase = v => v * factor, FromBase = v => v / factor };
        }

        private static readonly Dictionary<string, Unit[]> quantities = new Dictionary<string, Unit[]>
        {
            {
                "Pressure", new[]
                {
                    Linear("PA", "Pa", 1),
                    Linear("KPA", "kPa", 1e3),
                    Linear("MPA", "MPa", 1e6),
                    Linear("MBAR", "mbar", 1e2),
                    Linear("BAR", "bar", 1e5),
                    Linear("PSI", "psi", 6894.757293168361),
                    Linear("KGFCM2", "kgf/cm²", 98066.5),
                    Linear("MMHG", "mmHg", 133.322387415),
                    Linear("INHG", "inHg", 3386.388640341),
                    Linear("MMH2O", "mmH2O", 9.80665),
                    Linear("INH2O", "inH2O", 249.08891),
                    Linear("ATM", "atm", 101325),
                }
            },
            {
                "Temperature", new[]
                {
                    new Unit { ID = "C", Symbol = "°C", ToBase = v => v, FromBase = v => v },
                    new Unit { ID = "F", Symbol = "°F", ToBase = v => (v - 32) * 5 / 9, FromBase = v => v * 9 / 5 + 32 },
                    new Unit { ID = "K", Symbol = "K", ToBase = v => v - 273.15, FromBase = v => v + 273.15 },
                }
            },
        };

        private static Unit[] UnitsOf(string quantity)
        {
            Unit[] units;
            return quantity != null && quantities.TryGetValue(quantity, out units) ? units : new Unit[0];
        }

        private static Unit ByID(string quantity, string id)
        {
            return UnitsOf(quantity).FirstOrDefault(u => u.ID == id);
        }

        private static Unit BySymbol(string quantity, string symbol)
        {
            return UnitsOf(quantity).FirstOrDefault(u => u.Symbol == symbol);
        }

        /// <summary>
        /// Symbols of the quantity's units, base first; empty for an unknown quantity.
        /// </summary>
        public static string[] GetAllSymbolsByQuantity(string quantity)
        {
            return UnitsOf(quantity).Select(u => u.Symbol).ToArray();
        }

        public static string GetBaseUnitID(string quantity)
        {
            return UnitsOf(quantity).Select(u => u.ID).FirstOrDefault();
        }

        /// <summary>
        /// Null when the quantity has no unit of that ID.
        /// </summary>
        public static string GetSymbolByID(string quantity, string id)
        {
            return ByID(quantity, id)?.Symbol;
        }

        /// <summary>
        /// Null when the quantity has no unit of that symbol.
        /// </summary>
        public static string GetIDBySymbol(string quantity, string symbol)
        {
            return BySymbol(quantity, symbol)?.ID;
        }

        /// <summary>
        /// Converts a value in the unit of that ID to the base unit; an unknown ID leaves it as it is.
        /// </summary>
        public static Func<float, float> GetConvertFromFunctionByID(string quantity, string id)
        {
            Unit unit = ByID(quantity, id);
            if (unit == null)
                return v => v;
            return v => (float)unit.ToBase(v);
        }

        /// <summary>
        /// Converts a value in the base unit to the unit of that ID; an unknown ID leaves it as it is.
        /// </summary>
        public static Func<float, float> GetConvertToFunctionByID(string quantity, string id)
        {
            Unit unit = ByID(quantity, id);
            if (unit == null)
                return v => v;
            return v => (float)unit.FromBase(v);
        }

        /// <summary>
        /// Converts from one symbol to another through the base unit. A symbol that is not of the
        /// quantity (e.g. "V" for "Pressure") leaves the value as it is.
        /// </summary>
        public static Func<double, double> CreateGenericConvertFunction(string quantity, string fromSymbol, string toSymbol)
        {
            Unit from = BySymbol(quantity, fromSymbol);
            Unit to = BySymbol(quantity, toSymbol);
            if (from == null || to == null)
                return v => v;
            return v => to.FromBase(from.ToBase(v));
        }
    }
}
