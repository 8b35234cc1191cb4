using System;
using System.Diagnostics;
using System.IO;

namespace Dalrotia.Spotlight.Common.Utils
{
    public enum ExternalAppStartResult
    {
        Success,
        NotInstalled,
        Failed
    }

    /// <summary>
    /// Starts the programs of other products (VPN, Speedup, ...) the way the shell would.
    /// </summary>
    public static class ExternalApps
    {
        public static ExternalAppStartResult StartExternalApp(string path, string arguments)
        {
            if (!File.Exists(path))
            {
                return ExternalAppStartResult.NotInstalled;
            }

            try
            {
                using (Process.Start(new ProcessStartInfo(path, arguments) { UseShellExecute = true }))
                {
                    return ExternalAppStartResult.Success;
                }
            }
            catch (Exception)
            {
                return ExternalAppStartResult.Failed;
            }
        }
    }
}
