/*
 * Holds the symbol and the pair of conversion functions that UnitLoader gives for one unit of a
 * quantity, starting at the quantity's base unit. The constructor and ChangeUnit load the symbol
 * and both functions together, so all three refer to the same unit.
 */
using System;
using Velsarix.Calibrators.ConfigurationLoader;

namespace Velsarix.Calibrators.SignalConfiguration
{
	public class UnitConverter
	{
		Func<float, float> _functionTo = null;
		Func<float, float> _functionFrom = null;
		string _quantity, _baseUnitID, _symbol;
		/// <summary>
		/// Starts at 0. Only the setter and the two-argument ChangeUnit change it; the one-argument
		/// ChangeUnit keeps the old value.
		/// </summary>
		int _decimalPlaces;

		public UnitConverter(string quantity)
		{
			_quantity = quantity;
			_baseUnitID = UnitLoader.GetBaseUnitID(quantity);
			_symbol = UnitLoader.GetSymbolByID(quantity, _baseUnitID);
			_functionFrom = UnitLoader.GetConvertFromFunctionByID(quantity, _baseUnitID);
			_functionTo = UnitLoader.GetConvertToFunctionByID(quantity, _baseUnitID);
		}

		public float CalculateTo(float value)
		{
			return _functionTo(value);

		}
		public float CalculateFrom(float value)
		{
			return _functionFrom(value);
		}

		public double CalculateBetween(string from, string to, double input)
		{
			// Builds a new function on each call from the given units, independent of the current
			// unit.
			var function = UnitLoader.CreateGenericConvertFunction(_quantity, from, to);
			return function(input);

		}

		public string Symbol
		{
			get
			{
				return _symbol;
			}
		}
		public int DecimalPlaces
		{
			get
			{
				return _decimalPlaces;
			}
			set
			{
				_decimalPlaces = value;
			}

		}

		public void ChangeUnit(string unit)
		{
			// The symbol is turned into an ID and back, so Symbol holds UnitLoader's text for that
			// ID.
			var unitID = UnitLoader.GetIDBySymbol(_quantity, unit);
			_symbol = UnitLoader.GetSymbolByID(_quantity, unitID);
			_functionFrom = UnitLoader.GetConvertFromFunctionByID(_quantity, unitID);
			_functionTo = UnitLoader.GetConvertToFunctionByID(_quantity, unitID);

		}

		public void ChangeUnit(string unit, int decimalPlaces)
		{
			var unitID = UnitLoader.GetIDBySymbol(_quantity, unit);
			_symbol = UnitLoader.GetSymbolByID(_quantity, unitID);
			_functionFrom = UnitLoader.GetConvertFromFunctionByID(_quantity, unitID);
			_functionTo = UnitLoader.GetConvertToFunctionByID(_quantity, unitID);
			_decimalPlaces = decimalPlaces;
		}
	}
}
