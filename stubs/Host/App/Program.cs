// Stand-in for the main app (not the app's code): the start. Usage: Host [--settings settings.json]
// Frames tick at real time; commands are read from stdin (see Session); end of input or `quit` stops the app.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var settings = Path.Combine(AppContext.BaseDirectory, "settings.json");
            for (int i = 0; i + 1 < args.Length; i++)
                if (args[i] == "--settings") settings = args[i + 1];
            var session = new Session(settings);
            var commands = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) commands.Add(line);
                commands.CompleteAdding();
            }) { IsBackground = true }.Start();

            Console.WriteLine("Host started; commands: screen, click PATH, input PATH TEXT, toggle PATH, drag PATH DX DY, back, wait SECONDS, away SECONDS, copy TEXT, quit");
            session.Start();
            var clock = Stopwatch.StartNew();
            double next = 0, resumeAt = 0;
            while (!session.Quit)
            {
                if (clock.Elapsed.TotalSeconds >= resumeAt && commands.TryTake(out var command))
                {
                    var parts = command.Trim().Split(' ');
                    if (parts[0] == "wait" && parts.Length > 1 && double.TryParse(parts[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var s))
                        resumeAt = clock.Elapsed.TotalSeconds + s;
                    else
                    {
                        var output = session.Execute(command);
                        if (output.Length > 0) Console.WriteLine(output.TrimEnd());
                        Console.WriteLine(">");
                    }
                    continue;
                }
                if (commands.IsCompleted && clock.Elapsed.TotalSeconds >= resumeAt) break;
                session.Tick();
                next += session.FrameTime;
                var sleep = next - clock.Elapsed.TotalSeconds;
                if (sleep > 0) Thread.Sleep(TimeSpan.FromSeconds(sleep));
            }
            return 0;
        }
    }
}
