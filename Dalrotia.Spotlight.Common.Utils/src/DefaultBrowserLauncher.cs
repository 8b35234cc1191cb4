using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using Dalrotia.Spotlight.Common.Utils.Logging;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Common.Utils
{
    /// <summary>
    /// The shell opens the address with the program registered for its scheme; in another
    /// session the same is asked of url.dll, started as that session's user.
    /// </summary>
    [ExportEx(typeof(IDefaultBrowserLauncher))]
    internal sealed class DefaultBrowserLauncher : IDefaultBrowserLauncher
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<DefaultBrowserLauncher>();
        private readonly IImpersonate _impersonate;

        public DefaultBrowserLauncher(IImpersonate impersonate)
        {
            _impersonate = impersonate;
        }

        public bool Open(Uri uri)
        {
            try
            {
                Process.Start(new ProcessStartInfo(uri.AbsoluteUri) { UseShellExecute = true });
                return true;
            }
            catch (Win32Exception e)
            {
                _logger.Warning("Cannot open {Uri} in the default browser: {Message}", uri, e.Message);
                return false;
            }
        }

        public bool Open(Uri uri, uint sessionId)
        {
            var rundll = Path.Combine(Environment.SystemDirectory, "rundll32.exe");
            return _impersonate.StartInSessionAsUser(rundll, $"url.dll,FileProtocolHandler {uri.AbsoluteUri}", sessionId, false) > 0;
        }
    }
}
