using Dalrotia.Spotlight.Common.Interface.Backends;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Utils.Browser
{
    /// <summary>
    /// Reads the runtime version that Edge Update registers for the WebView2 runtime, machine-wide
    /// (64- or 32-bit view) or for the current user.
    /// </summary>
    [ExportEx(typeof(IWebView2Info))]
    public class WebView2Info : IWebView2Info
    {
        private const string RuntimeClientKey = @"Microsoft\EdgeUpdate\Clients\{F3017226-FE2A-4295-8BDF-00C3A9A7E4C5}";

        private static readonly string[] RuntimeKeys =
        {
            @"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\" + RuntimeClientKey,
            @"HKEY_LOCAL_MACHINE\SOFTWARE\" + RuntimeClientKey,
            @"HKEY_CURRENT_USER\SOFTWARE\" + RuntimeClientKey
        };

        private readonly IRegistry _registry;

        public WebView2Info(IRegistry registry)
        {
            _registry = registry;
        }

        public bool IsAvailable => GetVersion() != null;

        public string GetVersion()
        {
            foreach (var key in RuntimeKeys)
            {
                var version = _registry.GetValue(key, "pv", null) as string;
                if (!string.IsNullOrWhiteSpace(version) && version != "0.0.0.0")
                {
                    return version;
                }
            }

            return null;
        }
    }
}
