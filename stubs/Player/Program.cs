// Stands in for the Unity player on the phone: starts the scene and reads the user's commands from standard input,
// one a line (so a file of commands can be piped in); the console is the screen. End of input is quit.
using System;

namespace PlayerStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string scene = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--scene" && i + 1 < args.Length) scene = args[++i];
                else if (args[i].StartsWith("--scene=", StringComparison.Ordinal)) scene = args[i].Substring("--scene=".Length);
                else
                {
                    Console.Error.WriteLine("usage: Player [--scene ios64bitbug]");
                    return 2;
                }
            }
            PlayerHost host = PlayerHost.Start(scene);
            Console.WriteLine("player: " + host.Scene + " scene started; commands: show, tap X Y, hold X Y SECONDS, click TEXT, call VIEW.METHOD [ARGS], set VIEW.FIELD VALUE, type TEXT, drag/rdrag X1 Y1 X2 Y2, scroll D, key NAME, photo FILE, frames N, wait SECONDS, quit");
            string line;
            while (!host.Quitted && (line = Console.ReadLine()) != null)
            {
                string output = host.Run(line);
                if (output.Length > 0) Console.Write(output);
                Console.Out.Flush();
            }
            host.Quit();
            return 0;
        }
    }
}
