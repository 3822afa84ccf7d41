/*
 * Parses options that look like /name:value into a table whose names ignore case. Init must run
 * before Get, and Get returns null for any name it didn't record.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quaretix.Installer.Bootstrap.Utils
{
    /// <summary>
    /// Options of the process's command line, each given as /name:value.
    /// </summary>
    static class CommandLineArgs
    {
        private static readonly Dictionary<string, string> Options = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public static void Init()
        {
            // The first argument is skipped, and a repeated name keeps its last value.
            foreach (var arg in Environment.GetCommandLineArgs().Skip(1))
            {
                var colon = arg.IndexOf(':');
                // The first colon splits the option, so "/dependencies:C:\list.json" gives the
                // value "C:\list.json". colon > 1 rejects an empty name such as "/:x".
                if (arg.StartsWith("/") && colon > 1)
                    Options[arg.Substring(1, colon - 1)] = arg.Substring(colon + 1);
            }
        }

        public static string Get(string name)
        {
            string value;
            return Options.TryGetValue(name, out value) ? value : null;
        }
    }
}
