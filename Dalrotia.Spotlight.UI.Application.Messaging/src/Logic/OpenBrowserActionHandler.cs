/*
 * Handles the open_url_in_external_browser command by opening its url parameter in the default
 * browser; parameters that cannot be used are logged as a warning.
 */
using System;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using DryIocAttributes;
using Serilog;
using Newtonsoft.Json.Linq;
using Dalrotia.Spotlight.UI.Application.Messaging.Interfaces;

namespace Dalrotia.Spotlight.UI.Application.Messaging.Logic
{
    [ExportEx(typeof(IMessageActionHandler))]
    public class OpenBrowserActionHandler : IMessageActionHandler
    {
        
        private readonly IDefaultBrowserLauncher _defaultBrowserLauncher;
        private readonly ILogger _logger = LoggerFactory.GetLogger<OpenBrowserActionHandler>(Component.Ncp);
        public OpenBrowserActionHandler(IDefaultBrowserLauncher defaultBrowserLauncher)
        {
            _defaultBrowserLauncher = defaultBrowserLauncher;
        }
        public bool CanHandle(string command)
        {
            // Exact, case-sensitive match on the command name.
            return command == "open_url_in_external_browser";
        }

        public void HandleCommand(string command, JObject parameters)
        {
            // The url must be a JSON string that parses as an absolute URI; a relative value such
            // as "/help" or a number token ends in the warning.
            if (parameters.TryGetValue("url", out var url) && 
                url.Type == JTokenType.String && 
                Uri.TryCreate(url.ToString(), UriKind.Absolute, out var browserUri))
            {
                _defaultBrowserLauncher.Open(browserUri);
            }
            else
            {
                _logger.Warning("Unable to parse parameters {Parameters}", parameters);
            }
        }
    }
}
