// Stands in for the firm's web service: the command line that starts it.
// Seed users (user/password): MARTIN/martin (every right; dossiers D01, D02), DURAND/durand (labour
// only; D01), PETIT/petit (equipment and expenses; D01, D02).
using System.Globalization;
using System.Runtime.InteropServices;

namespace FensatroServer
{
    static class Program
    {
        const string Usage = "FensatroServer [port | --port N] [--token-minutes M] [--seed seed.json]   (port 9123 by default)";

        static int Main(string[] args)
        {
            int port = 9123;
            double minutes = 60;
            string seed = null;
            try
            {
                for (int i = 0; i < args.Length; i++)
                {
                    switch (args[i])
                    {
                        case "--port": port = int.Parse(args[++i]); break;
                        case "--token-minutes": minutes = double.Parse(args[++i], CultureInfo.InvariantCulture); break;
                        case "--seed": seed = args[++i]; break;
                        case "-h": case "--help": Console.WriteLine(Usage); return 0;
                        default: port = int.Parse(args[i]); break;
                    }
                }
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }

            using RunningServer server = Server.Start(port, TimeSpan.FromMinutes(minutes), seed);
            Console.WriteLine($"FensatroServer: {server.Url}{Server.Prefix} (tokens of {minutes} min); Ctrl+C stops it.");
            var stop = new ManualResetEventSlim();
            using var interrupt = PosixSignalRegistration.Create(PosixSignal.SIGINT, signal => { signal.Cancel = true; stop.Set(); });
            using var terminate = PosixSignalRegistration.Create(PosixSignal.SIGTERM, signal => { signal.Cancel = true; stop.Set(); });
            stop.Wait();
            return 0;
        }
    }
}
