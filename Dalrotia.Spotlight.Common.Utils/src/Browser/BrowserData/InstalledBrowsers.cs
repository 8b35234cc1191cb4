using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Backends;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Utils.Browser.BrowserData
{
    /// <summary>
    /// Browsers as Windows lists them under Clients\StartMenuInternet (machine, 32-bit view and
    /// user), each by the executable of its open command; the default one by the user's choice
    /// for http links.
    /// </summary>
    [ExportEx(typeof(IInstalledBrowsers))]
    public class InstalledBrowsers : IInstalledBrowsers
    {
        private static readonly string[] StartMenuInternetKeys =
        {
            @"HKEY_LOCAL_MACHINE\SOFTWARE\Clients\StartMenuInternet",
            @"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Clients\StartMenuInternet",
            @"HKEY_CURRENT_USER\SOFTWARE\Clients\StartMenuInternet"
        };

        private const string HttpUserChoiceKey = @"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Windows\Shell\Associations\UrlAssociations\http\UserChoice";

        private readonly IRegistry _registry;

        public InstalledBrowsers(IRegistry registry)
        {
            _registry = registry;
        }

        public BrowserExecutable Default()
        {
            var progId = _registry.GetValue(HttpUserChoiceKey, "ProgId", null) as string;
            if (string.IsNullOrEmpty(progId))
            {
                return null;
            }

            var path = GetCommandExecutable($@"HKEY_CLASSES_ROOT\{progId}\shell\open\command");
            return path == null ? null : new BrowserExecutable(path);
        }

        public IEnumerator<BrowserExecutable> GetEnumerator()
        {
            return StartMenuInternetKeys
                .SelectMany(key => _registry.GetSubKeyNames(string.Empty, key).Select(name => GetCommandExecutable($@"{key}\{name}\shell\open\command")))
                .Where(path => path != null)
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .Select(path => new BrowserExecutable(path))
                .GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// The executable of a command line such as "C:\Browser\browser.exe" --single-argument %1:
        /// the quoted part, or else all up to the first space.
        /// </summary>
        private string GetCommandExecutable(string commandKey)
        {
            var command = (_registry.GetValue(commandKey, string.Empty, null) as string)?.Trim();
            if (string.IsNullOrEmpty(command))
            {
                return null;
            }

            if (command.StartsWith("\""))
            {
                var end = command.IndexOf('"', 1);
                return end > 1 ? command.Substring(1, end - 1) : null;
            }

            var space = command.IndexOf(' ');
            return space > 0 ? command.Substring(0, space) : command;
        }
    }
}
