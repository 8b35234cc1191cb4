/*
 * Parses command-line arguments of the form name=value into four path settings when the object is
 * constructed. Leading dashes and slashes are stripped from each argument, and surrounding quotes
 * are stripped from each value. Valid reports whether the three required paths are present, so
 * LogPath is optional.
 */
using System;
using System.Linq;

namespace Dalrotia.Spotlight.Common.UpdateTracker.Utils
{
    internal sealed class ProgramOptions
    {
        public ProgramOptions()
        {
            //First argument passed is the process name
            foreach (var arg in Environment.GetCommandLineArgs().Skip(1).Select(arg => arg.TrimStart('-', '/')))
            {
                // ExecutablePath and PostponedEventPath are tried in turn, and the other two keys
                // are tried only when neither of them matched. If a key is repeated, its last
                // value wins.
                if (TryExtractArg(arg, ExecutablePathArgKey, out var value))
                {
                    ExecutablePath = value;
                }
                else if (TryExtractArg(arg, PostponedEventPathArgKey, out value))
                {
                    PostponedEventPath = value;
                }
                else
                {
                    if (TryExtractArg(arg, UnsentEventsFolderPathArgKey, out value))
                    {
                        UnsentEventsFolderPath = value;
                    }

                    if (TryExtractArg(arg, LogPathArgKey, out value))
                    {
                        LogPath = value;
                    }
                }
            }
        }

        public string ExecutablePath { get; }
        public string PostponedEventPath { get; }
        public string UnsentEventsFolderPath { get; }
        public string LogPath { get; }

        public bool Valid =>
            new[] { ExecutablePath, PostponedEventPath, UnsentEventsFolderPath }.All(arg => !string.IsNullOrWhiteSpace(arg));


        public bool TryExtractArg(string rawArg, string name, out string value)
        {
            value = null;
            // Because the '=' is part of the match, 'LogPathX=a' does not count as LogPath and a
            // bare 'LogPath' with no value is ignored. The match is case-sensitive.
            if (!rawArg.StartsWith(name + "="))
            {
                return false;
            }

            // For 'LogPath="C:\x.log"' the text after 'LogPath=' is '"C:\x.log"', which is then
            // trimmed to C:\x.log.
            value = rawArg.Substring(name.Length + 1).Trim('\"', '\'');
            return true;
        }

        private const string ExecutablePathArgKey = "ExecutablePath";
        private const string PostponedEventPathArgKey = "PostponedEventPath";
        private const string UnsentEventsFolderPathArgKey = "UnsentEventsFolderPath";
        private const string LogPathArgKey = "LogPath";
    }
}
