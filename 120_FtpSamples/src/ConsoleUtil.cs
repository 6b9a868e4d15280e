using System;
using System.Collections.Generic;
using System.Text;

namespace FtpSamples
{
    /// <summary>
    /// The console helper FtpConsoleClient calls (no part holds it): coloured output and the splitting of a command
    /// line into parameters (blanks separate them, double quotes keep blanks inside one).
    /// </summary>
    static class ConsoleUtil
    {
        public static void WriteLine(ConsoleColor color, string text)
        {
            Console.ForegroundColor = color;
            Console.WriteLine(text);
            Console.ResetColor();
        }

        public static void WriteError(string format, params object[] args)
        {
            WriteLine(ConsoleColor.Red, args.Length == 0 ? format : string.Format(format, args));
        }

        public static void WriteInfo(string format, params object[] args)
        {
            WriteLine(ConsoleColor.White, args.Length == 0 ? format : string.Format(format, args));
        }

        public static string[] ParseParams(string line)
        {
            List<string> parameters = new List<string>();
            StringBuilder current = new StringBuilder();
            bool quoted = false, any = false;
            foreach (char ch in line)
            {
                if (ch == '"')
                {
                    quoted = !quoted;
                    any = true;
                }
                else if (char.IsWhiteSpace(ch) && !quoted)
                {
                    if (any)
                        parameters.Add(current.ToString());
                    current.Length = 0;
                    any = false;
                }
                else
                {
                    current.Append(ch);
                    any = true;
                }
            }
            // an empty line gives one empty element: the command loop reads parameters[0]
            if (any || parameters.Count == 0)
                parameters.Add(current.ToString());
            return parameters.ToArray();
        }
    }
}
