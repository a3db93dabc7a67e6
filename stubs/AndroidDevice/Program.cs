// Stands in for an Android phone: the console program. Starts the phone (and the replacement server),
// prints the first screen, then reads one command a line from standard input (typed or piped) and
// prints the screen after each; "quit" or the end of the input closes the app.
//   dotnet run --project stubs/AndroidDevice [-- --port N] [--server URL] [--data DIR] [--app ASSEMBLY] [--log]
using System;
using System.IO;

namespace AndroidDevice
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var options = new DeviceOptions();
            for (int i = 0; i < args.Length; i++)
            {
                string Next() => i + 1 < args.Length ? args[++i] : throw new ArgumentException(args[i] + " needs a value");
                switch (args[i])
                {
                    case "--port": options.ServerPort = int.Parse(Next()); break;
                    case "--server": options.Server = Next(); break;
                    case "--data": options.DataDirectory = Next(); break;
                    case "--app": options.AppAssembly = Next(); break;
                    case "--log": options.ServerLog = true; options.Log = Console.Error; break;
                    case "--help":
                        Console.WriteLine("usage: AndroidDevice [--port N] [--server URL] [--data DIR] [--app ASSEMBLY] [--log]\n" + Device.Help);
                        return 0;
                    default:
                        Console.Error.WriteLine("unknown argument " + args[i]);
                        return 2;
                }
            }

            bool echo = Console.IsInputRedirected;
            Device device;
            try
            {
                device = Device.Start(options);
            }
            catch (Exception e) when (e is IOException || e is InvalidOperationException || e is FileNotFoundException)
            {
                Console.Error.WriteLine("The phone could not start: " + e.Message);
                return 1;
            }
            using (device)
            {
                Console.WriteLine("(phone on; server " + device.ServerUrl + "; data " + device.DataDirectory + "; type help for the commands)");
                Console.Write(device.Screen);
                while (!device.HasQuit)
                {
                    if (!echo)
                        Console.Write("> ");
                    var line = Console.ReadLine();
                    if (line == null)
                        break;
                    if (echo)
                        Console.WriteLine("> " + line);
                    if (line.TrimStart().StartsWith("#"))
                        continue;
                    Console.WriteLine();
                    Console.Write(device.Run(line));
                }
            }
            return 0;
        }
    }
}
