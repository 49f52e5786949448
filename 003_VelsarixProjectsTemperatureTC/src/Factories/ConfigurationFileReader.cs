/*
 * Decides which thermocouple constructor strings are offered. It reads a text file in code page
 * 1251 and keeps the keys of lines marked TRUE. When opening or reading the file throws, it
 * returns a fixed built-in list instead. ITCFactory builds one instance per request and turns the
 * returned list into an array.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Velsarix.Projects.Temperature.TC.Factories{

    internal class ConfigurationFileReader {
        private List<string> availableThermocouples;
        private List<string> selectedThermocouples;

        private string _filePath;

        internal ConfigurationFileReader(string filePath) {
            // Fallback list, returned whole whenever reading throws. Entries read from a file are
            // not checked against it, so a file can name strings that do not appear here.
            availableThermocouples = new List<string>() {
                                                          "TC-J|ITS-90",
                                                          "TC-J|IPTS-68",

                                                          "TC-K|ITS-90",
                                                          "TC-K|IPTS-68",

                                                          "TC-T|ITS-90",
                                                          "TC-T|IPTS-68",

                                                          "TC-B|ITS-90",

                                                          "TC-B|IPTS-68",

                                                          "TC-R|ITS-90",
                                                          "TC-R|IPTS-68",
                                                          
                                                          "TC-S|ITS-90",
                                                          "TC-S|IPTS-68",

                                                          "TC-E|ITS-90",
                                                          "TC-E|IPTS-68",

                                                          "TC-N|ITS-90",
                                                          "TC-N|IPTS-68",

                                                          "TC-C|ITS-90",

                                                          "TC-L",

                                                          "TC-AuPt",

                                                          "TC-R|GOST",
                                                          "TC-S|GOST",
                                                          "TC-B|GOST",
                                                          "TC-J|GOST",
                                                          "TC-T|GOST",
                                                          "TC-E|GOST",
                                                          "TC-K|GOST",
                                                          "TC-N|GOST",
                                                          "TC-A1|GOST",
                                                          "TC-A2|GOST",
                                                          "TC-A3|GOST",
                                                          "TC-L|GOST",
                                                          "TC-M|GOST"

                                                       };

            // The selected list is filled by ReadAvailableThermocouples and is not cleared, so a
            // second call on the same instance appends the entries again.
            selectedThermocouples = new List<string>();
            _filePath = filePath;
        }

        /// <summary>
        /// Returns the instance's own list, not a copy. If the file opens but no line matches, the
        /// result is an empty list rather than the fallback. Any exception, including a nonexistent
        /// file or an empty path, yields the built-in list.
        /// </summary>
        internal List<string> ReadAvailableThermocouples() {
            List<string> result;
            try {
                using (StreamReader sr = new StreamReader(_filePath, Encoding.GetEncoding(1251))) {
                    string line;
                    while ((line = sr.ReadLine()) != null) {
                        // A line is kept only if it contains no ';' anywhere, contains both "TC-"
                        // and ':', and the text right after the first ':' is exactly "TRUE". The
                        // match is case-sensitive and spaces count. Example: "TC-K|ITS-90:TRUE"
                        // adds "TC-K|ITS-90", while "TC-K|ITS-90: TRUE" and "TC-K|ITS-90:true" are
                        // skipped.
                        if (!line.Contains(';') && line.Contains("TC-") && line.Contains(':') && line.Split(':')[1] == "TRUE") {
                            
                            // Only the key before the first ':' is trimmed, so spaces around it
                            // never reach the constructor string.
                            selectedThermocouples.Add(line.Split(':')[0].Trim());
                        }
                       
                    }
                    result = selectedThermocouples;
                }
            }
            catch (Exception) {
                result = availableThermocouples;
            }
            return result;
        }

    }
}
