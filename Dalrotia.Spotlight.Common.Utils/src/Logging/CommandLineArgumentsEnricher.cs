/*
 * Tags every log event with two booleans that say whether the process command line holds the
 * /shownAtLogon and /startHidden switches.
 */
using System;
using Serilog.Core;
using Serilog.Events;
using System.Linq;

namespace Dalrotia.Spotlight.Common.Utils.Logging
{
    internal class CommandLineArgumentsEnricher : ILogEventEnricher
    {
        public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
        {
            // The argument list is read again for each event. Contains compares whole arguments
            // case-insensitively, so "/SHOWNATLOGON" matches but "/shownAtLogon=1" does not.
            logEvent.AddPropertyIfAbsent(propertyFactory.CreateProperty("commandline.shownAtLogon", Environment.GetCommandLineArgs().Contains("/shownAtLogon", StringComparer.InvariantCultureIgnoreCase)));
            logEvent.AddPropertyIfAbsent(propertyFactory.CreateProperty("commandline.startHidden", Environment.GetCommandLineArgs().Contains("/startHidden", StringComparer.InvariantCultureIgnoreCase)));
        }
    }
}
