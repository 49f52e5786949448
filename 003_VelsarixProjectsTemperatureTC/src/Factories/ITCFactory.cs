/*
 * Public entry point for building thermocouple sensors from constructor strings. CreateNewTC
 * extracts an optional decimal-places count, asks ITCConverterFactory for the converter and wraps
 * both in a TCSensor. The listing methods read constructor strings through ConfigurationFileReader
 * and, where names or sensors are needed, build each sensor in turn.
 */
using System;
using Velsarix.Projects.Temperature.TC.Classes.Main;
using Velsarix.Projects.Temperature.TC.Interfaces;
using Velsarix.Projects.Temperature.TC.Utils;
using System.Linq;


namespace Velsarix.Projects.Temperature.TC.Factories {
    public static class ITCFactory {

        /// <summary>
        /// Throws ArgumentException when ITCConverterFactory returns null. The decimal count is
        /// computed first from the same string and does not affect which converter is built.
        /// </summary>
        public static ITC CreateNewTC(string selectedThermocouple) {
            int decimalPlaces = GetDecimalPlaces(selectedThermocouple);
            ITCConverter converter = ITCConverterFactory.CreateTC(selectedThermocouple);
            if (converter == null) throw new ArgumentException("invalid_thermocouple");
            return new TCSensor(converter, decimalPlaces);
        }

        /// <summary>
        /// The result depends on the number of '|' parts. One or six parts, or two parts whose
        /// second does not start with a digit, give -1. Three or seven parts, or two parts whose
        /// second starts with a digit, parse the last part; four or five parts give -1. Examples:
        /// "TC-K|ITS-90" gives -1, "TC-L|2" gives 2 and "TC-K|ITS-90|3" gives 3. An unparsable last
        /// part also gives -1.
        /// </summary>
        static int GetDecimalPlaces(string constructorString) {
            string[] parts = constructorString.Split('|');
            if (parts.Length == 1) return -1;
            else if (HasNoCustomDecimalPlaces(parts)) return -1;
            else if (HasCustomDecimalPlaces(parts)) {
                int result;
                if (CommonFunctions.TryParse(parts[parts.Length - 1], out result)) {
                    return result;
                }
                return -1;
            }
            else return -1;
        }

        static bool HasCustomDecimalPlaces(string[] parts) {
            return HasNoParameterButCustomDecimalPlaces(parts) || HasParametersAndCustomDecimalPlaces(parts);
        }

        static bool HasParametersAndCustomDecimalPlaces(string[] parts) {
            return parts.Length == 7;
        }

        static bool HasNoParameterButCustomDecimalPlaces(string[] parts) {
            // An empty second part, for example with "TC-S|", gives '\0', which is no digit.
            return parts.Length == 3 || (parts.Length == 2 && Char.IsNumber(parts[1].FirstOrDefault()));
        }

        static bool HasNoCustomDecimalPlaces(string[] parts) {
            return HasNoParametersAndNoCustomDecimalPlaces(parts)|| HasParametersButNoCustomDecimalPlaces(parts);
        }

        static bool HasParametersButNoCustomDecimalPlaces(string[] parts) {
            return parts.Length == 6;
        }

        static bool HasNoParametersAndNoCustomDecimalPlaces(string[] parts) {
            return parts.Length == 2 && !Char.IsNumber(parts[1].FirstOrDefault());
        }

        public static string[] GetAvailableThermocoupleTypes() {
            // An empty path makes the StreamReader constructor throw, so this always returns the
            // full built-in list.
            ConfigurationFileReader configurationFileReader = new ConfigurationFileReader(string.Empty);
            return configurationFileReader.ReadAvailableThermocouples().ToArray();
        }

        public static string[] GetAvailableThermocoupleTypesConstructorStrings(string filePath) {
            ConfigurationFileReader configurationFileReader = new ConfigurationFileReader(filePath);
            return configurationFileReader.ReadAvailableThermocouples().ToArray();
        }


        /// <summary>
        /// Builds a complete sensor for each entry just to read its Name. A single unknown string
        /// in the file makes CreateNewTC throw, and no names are returned.
        /// </summary>
        public static string[] GetAvailableThermocouplesNames(string filePath) {
            string[] constructorStrings = GetAvailableThermocoupleTypesConstructorStrings(filePath);
            string[] thermocouples = new string[constructorStrings.Length];
            for (int i = 0; i < thermocouples.Length; i++) {
                ITC tc = CreateNewTC(constructorStrings[i]);
                thermocouples[i] = tc.Name;
            }
            return thermocouples;
        }


        
        /// <summary>
        /// Reads the file on every call and returns sensors in file order. An unknown entry throws
        /// ArgumentException out of this method.
        /// </summary>
        public static ITC[] GetAvailableThermocouples(string filePath) {
            string[] constructorStrings = GetAvailableThermocoupleTypesConstructorStrings(filePath);
            ITC[] thermocouples = new ITC[constructorStrings.Length];
            for(int i =0; i<constructorStrings.Length; i++){
                thermocouples [i] = CreateNewTC(constructorStrings[i]);
            }
            return thermocouples;
        }

    }
}
