using System;
using System.Globalization;
using Velsarix.Projects.Temperature.TC.Services;
using Velsarix.Projects.Temperature.TC.Utils;

namespace Velsarix.Projects.Temperature.TC.Example
{
    /// <summary>
    /// Converts a thermocouple voltage to temperature, then prints the voltage and the Seebeck
    /// coefficient at that temperature. Usage: Example TYPE SCALE MV, e.g. TC-K ITS-90 4.096.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // One culture for the input and for the numbers the library formats.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            double mV;
            if (args.Length != 3 || !double.TryParse(args[2], NumberStyles.Float, CultureInfo.InvariantCulture, out mV))
            {
                Console.Error.WriteLine("usage: Example TYPE SCALE MV   (e.g. Example TC-K ITS-90 4.096)");
                return 1;
            }
            string type = args[0], scale = args[1];
            var services = new ThermocoupleServices();
            try
            {
                var temperature = services.CalculateTemperature(null, type, scale, new Value(mV, "mV"));
                if (!temperature.Success)
                {
                    // The message reads "out_of_range:LOW mV:HIGH mV".
                    string[] span = temperature.Message.Split(':');
                    Console.Error.WriteLine($"error: {args[2]} mV is out of the {type} {scale} table's range ({span[1]} to {span[2]})");
                    return 1;
                }
                var voltage = services.CalculateVoltage(null, type, scale, temperature.Value);
                var seebeck = services.CalculateSeebeck(null, type, scale, temperature.Value);
                Console.WriteLine($"{type} {scale}, {args[2]} mV");
                Console.WriteLine($"temperature: {temperature.Value.ToString(1)}");
                Console.WriteLine($"voltage:     {voltage.Value.ToString(3)}");
                Console.WriteLine($"seebeck:     {seebeck.Value.ToString(2)}");
                return 0;
            }
            catch (ArgumentException e)
            {
                Console.Error.WriteLine($"error: {e.Message} ({type} {scale})");
                return 1;
            }
        }
    }
}
