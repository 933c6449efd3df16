// Stand-in for the game's servers (not their code): the command line.
//   GameServer [--data DIR] [--http-port N] [--tcp-port N]     (defaults: data/ next to the executable, 8620, 8621)
// Commands on stdin: "push <file.json>" (a path, or a name in DIR/push/, ".json" optional), "close" (the game back end
// closes the game links), "quit".
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string data = StandInServer.DefaultDataDir;
            int httpPort = 8620, tcpPort = 8621;
            try
            {
                for (int i = 0; i < args.Length; i++)
                {
                    if (args[i] == "--data") data = args[++i];
                    else if (args[i] == "--http-port") httpPort = int.Parse(args[++i]);
                    else if (args[i] == "--tcp-port") tcpPort = int.Parse(args[++i]);
                    else throw new FormatException("unknown argument " + args[i]);
                }
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is OverflowException)
            {
                Console.Error.WriteLine(e.Message);
                Console.Error.WriteLine("usage: GameServer [--data DIR] [--http-port N] [--tcp-port N]");
                return 2;
            }

            using (var server = StandInServer.Start(data, httpPort, tcpPort))
            {
                Console.WriteLine("GameServer: HTTP on " + server.HttpBase + ", TCP proxy on " + StandInServer.Host + ":" + server.TcpPort
                    + ", data " + server.DataDir);
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (line == "quit")
                        return 0;
                    if (line.StartsWith("push ", StringComparison.Ordinal))
                    {
                        try { server.Push(line.Substring(5).Trim()); }
                        catch (Exception e) { StandInServer.Log("push failed: " + e.Message); }
                    }
                    else if (line == "close")
                        server.CloseGame();
                    else if (line.Length > 0)
                        StandInServer.Log("commands: push <file.json>, close, quit");
                }
                // stdin is closed (e.g. started in the background): serve until the process is stopped.
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
