// The launcher on the Android stand-in: starts the app and shows its screen as text after each
// command read from standard input (typed or piped, one a line; a line starting with # is a
// comment). Each screen comes between a line "==== <command> ====" and a line "----".
using System;

namespace DTCOTimer.AndroidHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var screen = Screen.Launch();
            Show("start", screen.LastText);
            bool typed = !Console.IsInputRedirected;
            while (true)
            {
                if (typed)
                {
                    Console.Write("> ");
                }
                string line = Console.ReadLine();
                if (line == null || line.Trim() == "quit")
                {
                    break;
                }
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                Show(line, screen.Run(line));
            }
            // Worker threads of the app may still run: quitting ends the process as a kill would.
            Environment.Exit(0);
            return 0;
        }

        private static void Show(string command, string text)
        {
            Console.WriteLine("==== " + command + " ====");
            Console.Write(text);
            Console.WriteLine("----");
            Console.Out.Flush();
        }
    }
}
