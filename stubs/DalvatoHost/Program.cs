// Stand-in for the Android platform that hosts the app: starts it on a data folder and takes the
// user's commands on standard input, printing the screen after each.
using System;
using System.IO;

namespace DalvatoHost
{
    public static class Program
    {
        const string Help = "commands: tap TEXT | type FIELD = TEXT | pick PICKER = ITEM | back | scan CODE | token VALUE | wait | screen | quit";

        public static int Main(string[] args)
        {
            string dataFolder = args.Length > 0 ? args[0] : Path.Combine(Environment.CurrentDirectory, "dalvato-data");
            using (var host = new Host(dataFolder) { Log = line => Console.WriteLine(">> " + line) })
            {
                host.Start();
                Console.WriteLine(Help);
                host.Ui.Settle(1000, 60000);
                Console.Write(host.Screen.Read());
                string line;
                while (!host.Quitting && (line = Console.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (line == "quit") break;
                    if (line.Length == 0) continue;
                    try
                    {
                        Run(host.Screen, line);
                        host.Ui.Settle(line == "wait" ? 3000 : 500, 30000);
                    }
                    catch (Exception e)
                    {
                        // An exception from a command is printed and the loop goes on, where on
                        // Android an unhandled exception would end the app.
                        Console.WriteLine("?? " + e.GetBaseException().Message);
                    }
                    Console.Write(host.Screen.Read());
                }
            }
            return 0;
        }

        static void Run(Screen screen, string line)
        {
            int space = line.IndexOf(' ');
            string verb = space < 0 ? line : line.Substring(0, space);
            string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            string[] pair = rest.Split(new[] { " = " }, 2, StringSplitOptions.None);
            switch (verb)
            {
                case "tap": screen.Tap(rest); break;
                case "type": screen.Type(pair[0].Trim(), pair.Length > 1 ? pair[1] : ""); break;
                case "pick": screen.Pick(pair[0].Trim(), pair.Length > 1 ? pair[1].Trim() : ""); break;
                case "back": screen.Back(); break;
                case "scan": screen.Scan(rest); break;
                case "token": screen.NewToken(rest); break;
                case "wait": case "screen": break;
                default: Console.WriteLine(Help); break;
            }
        }
    }
}
