// Stand-in for Sitecore (Sitecore.Kernel): the log writes one line to standard output per call.
using System;

namespace Sitecore.Diagnostics
{
    public static class Log
    {
        public static void Info(string message, object owner) => Write("INFO", message);

        public static void Error(string message, object owner) => Write("ERROR", message);

        private static void Write(string level, string message) => Console.WriteLine(level + " " + message);
    }
}
