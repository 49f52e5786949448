/*
 * Holds the app's connection settings and stores them as JSON in config.json under the app data
 * directory. SaveConfig serializes the whole object over the file and lets any I/O or
 * serialization error reach the caller. GetConfiguration reads the file back and turns any failure
 * into null, so callers must check for null.
 */
using Android.App;
using Newtonsoft.Json;
using System;
using System.IO;

namespace ZenleBex
{
    public class Configuration
    {
        /// <summary>
        /// Resolved once, when the class is first used, so every save and load uses the same path.
        /// </summary>
        private static string configFile = System.IO.Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, "config.json");
        
        public string McsXvIP { get; set; }
        public string McsXvPort { get; set; }

        public string McsXIIBluetoothName { get; set; }
        public string PC507BluetoothName { get; set; }
        public string DryBlockBluetoothName { get; set; }

        public void SaveConfig()
        {
            try
            {
                // Passing false truncates any existing file, so each save replaces the previous
                // settings instead of appending to them.
                using (var streamWriter = new StreamWriter(configFile, false))
                {
                    string json = JsonConvert.SerializeObject(this);
                    streamWriter.Write(json);
                }
            }
            catch (Exception)
            {
                // Rethrowing keeps the original exception and stack trace for the caller.
                throw;
            }
        }

        public static Configuration GetConfiguration()
        {
            var text = string.Empty;
            try
            {
                using (var streamReader = new StreamReader(configFile))
                {
                    text = streamReader.ReadToEnd();
                }

                // An empty file makes JsonConvert return null, the same result a missing file
                // gives through the catch below.
                return JsonConvert.DeserializeObject<Configuration>(text);
            }
            catch (Exception)
            {

                // A missing file, an unreadable file and malformed JSON all end here, so null
                // means no usable saved settings.
                return null;
            }
        }
    }
}
