// The console program that plays the phone's part: `dotnet run --project stubs/AndroidHost -- [devices file]
// [--data DIR] [--sdcard DIR]`. It loads ZenleBex.dll, starts its launcher activity, prints the screen,
// then reads one command a line (tap ID, type ID TEXT, select ID N, dialog N, back, shake, start CLASS,
// wait SECONDS, screen, quit) and prints the screen after each. It ends on quit, at the end of the input,
// or when the app closes.
using System;
using System.IO;
using System.Reflection;

namespace AndroidHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string devicesFile = null;
            for (var i = 0; i < args.Length; i++)
            {
                if (args[i] == "--data" && i + 1 < args.Length)
                {
                    Xamarin.Essentials.FileSystem.AppDataDirectory = Path.GetFullPath(args[++i]);
                }
                else if (args[i] == "--sdcard" && i + 1 < args.Length)
                {
                    Android.OS.Environment.ExternalStorageDirectory = new Java.IO.File(Path.GetFullPath(args[++i]));
                }
                else
                {
                    devicesFile = args[i];
                }
            }
            Console.WriteLine("app data: " + Xamarin.Essentials.FileSystem.AppDataDirectory);
            Console.WriteLine("sdcard:   " + Android.OS.Environment.ExternalStorageDirectory.Path);

            var host = new Host(Assembly.Load(new AssemblyName("ZenleBex")));
            try
            {
                host.Start(devicesFile);
                Console.Write(host.Screen());
            }
            catch (Exception e)
            {
                Console.WriteLine("CRASH: " + e);
                return 1;
            }
            var echo = Console.IsInputRedirected;
            string line;
            while (!host.IsClosed && (line = Console.ReadLine()) != null)
            {
                if (echo)
                {
                    Console.WriteLine("> " + line);
                }
                Console.Write(host.Run(line));
                Console.Out.Flush();
            }
            host.Quit();
            // The app's own threads may still be blocked in device reads; the process ends with the phone.
            Environment.Exit(host.Crash == null ? 0 : 1);
            return 0;
        }
    }
}
