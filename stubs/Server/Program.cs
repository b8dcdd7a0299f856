// Stand-in for the game's online services and Photon Cloud: `dotnet run --project stubs/Server` starts the services
// (Services.cs) and the Photon relay (PhotonRelay.cs) on 127.0.0.1 with the ports from Settings, prints the
// addresses, and runs until a `quit` line on stdin, Ctrl+C or SIGTERM (a closed stdin does not stop it).
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace ServerStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Settings settings = Settings.FromEnvironment();
            Services services = new Services(settings);
            services.Start();
            PhotonRelay relay = new PhotonRelay(settings.PhotonPort);
            relay.Start();
            Console.WriteLine("Services (mobile service, blobs, sign-in): " + services.ServiceUrl);
            Console.WriteLine("Photon relay: 127.0.0.1:" + relay.Port);
            Console.WriteLine("Google account: " + (settings.Account ?? "(none: sign-in refused)"));
            Console.Out.Flush();

            ManualResetEventSlim stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
            using PosixSignalRegistration term = PosixSignalRegistration.Create(PosixSignal.SIGTERM, context => { context.Cancel = true; stop.Set(); });
            Thread input = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    if (line.Trim() == "quit")
                    {
                        stop.Set();
                        break;
                    }
                }
            });
            input.IsBackground = true;
            input.Start();
            stop.Wait();
            relay.Stop();
            services.Stop();
            return 0;
        }
    }
}
