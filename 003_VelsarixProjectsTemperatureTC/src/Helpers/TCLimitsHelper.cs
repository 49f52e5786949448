/*
 * Caches each available thermocouple type's temperature limits in a static dictionary keyed by
 * type string. The cache is built on first use by creating every type through the factory and
 * copying its TemperatureLimits. Both public methods build the cache while it is still null. Only
 * GetLimitsFromTCType checks the type against the factory list first.
 */
using System.Collections.Generic;
using System.Linq;
using Velsarix.Advanced.MathLibrary;
using Velsarix.Projects.Temperature.TC.Factories;
using Velsarix.Projects.Temperature.TC.Interfaces;

namespace Velsarix.Projects.Temperature.TC.Helpers
{
	public static class TCLimitsHelper
	{
		public static double[] GetLimitsFromTCType(string tcType)
		{
			if (LimitsIsNotInitialized())
				InitializeLimits();

			if (TCTypeIsInvalid(tcType))
				throw new System.Exception("invalid_tc_type");

			return GetLimits(tcType);
		}

		public static bool CheckIfIsOutOfRange(string tcType, double value)
		{
			if (LimitsIsNotInitialized())
				InitializeLimits();

			// Unknown types are not checked here, so the dictionary indexer throws
			// KeyNotFoundException.
			return _limits[tcType].IsOutOfRange(value);
		}

		private static bool LimitsIsNotInitialized() {
			return (_limits == null);
		}

		private static void InitializeLimits()
		{
			string[] availableTCTypes = ITCFactory.GetAvailableThermocoupleTypes();
			foreach (string thermocouple in availableTCTypes)
			{
				ITC tc = null;
				// Types for which the factory returns null get no entry. Later lookups for them
				// throw KeyNotFoundException even though they pass TCTypeIsInvalid.
				if (IsPossibleToCreateTC(thermocouple, out tc))
				{
					CreateNewLimits(thermocouple, tc.TemperatureLimits.LowerValue, tc.TemperatureLimits.UpperValue);
				}
			}
		}

		private static void CreateNewLimits(string thermocouple, double low, double high)
		{
			if (_limits == null)
				_limits = new Dictionary<string, Range>();
			
			// Dictionary.Add throws ArgumentException if the factory lists the same type string
			// twice.
			_limits.Add(thermocouple, new Range(low, high));
		}

		private static bool IsPossibleToCreateTC(string tcType, out ITC tc)
		{
			tc = ITCFactory.CreateNewTC(tcType);
			if (tc == null)
				return false;
			return true;
		}

		private static bool TCTypeIsInvalid(string tcType)
		{
			var availableThermocoupleTypes = ITCFactory.GetAvailableThermocoupleTypes();
			return (!availableThermocoupleTypes.Contains(tcType));
		}

		private static double[] GetLimits(string tcType)
		{
			Range range = _limits[tcType];
			return new []{range.LowerValue, range.UpperValue};
		}

		private static IDictionary<string, Range> _limits = null;
	}
}
