/*
 * Handles the three actions offered on a protection repair notification. These open a localized
 * support article in the active user's browser, relaunch the service together with the
 * applications, or relaunch only the service. CanHandle checks the command against the supported
 * list, and Handle dispatches on the same names.
 */
using System;
using System.Linq;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils;
using DryIocAttributes;
using Dalrotia.Spotlight.Service.Core.Notifications;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Notifications
{
    [ExportEx(typeof(INotificationActionHandler))]
    public class EppRepairActionHandler : INotificationActionHandler
    {
        private readonly IImpersonate _impersonate;
        private readonly IDefaultBrowserLauncher _defaultBrowserLauncher;
        private readonly IRelaunchHelperServiceHost _relaunchHelperServiceHost;

        private readonly string[] _supportedCommands =
        {
            "epp_repair_contact_support",
            "epp_repair_open_product",
            "epp_repair_restart_service"
        };

        public EppRepairActionHandler(IImpersonate impersonate,
            IDefaultBrowserLauncher defaultBrowserLauncher,
            IRelaunchHelperServiceHost relaunchHelperServiceHost)
        {
            _impersonate = impersonate;
            _defaultBrowserLauncher = defaultBrowserLauncher;
            _relaunchHelperServiceHost = relaunchHelperServiceHost;
        }

        public bool CanHandle(Trigger trigger, NotificationAction action)
        {
            // Contains with a null command returns false, so a null action is rejected without
            // throwing.
            return _supportedCommands.Contains(action?.Command);
        }

        public void Handle(Trigger trigger, NotificationAction action)
        {
            // A command outside the three cases falls through the switch and does nothing.
            switch (action.Command)
            {
                case "epp_repair_contact_support":
                    OpenContactSupportPage(action);
                    break;
                case "epp_repair_open_product":
                    _relaunchHelperServiceHost.RelaunchServiceAndApplications();
                    break;
                case "epp_repair_restart_service":
                    _relaunchHelperServiceHost.RelaunchService();
                    break;
            }
        }

        private void OpenContactSupportPage(NotificationAction action)
        {
            // A missing Language parameter throws, and with no active session the page is not
            // opened.
            var language = action.GetParameter("Language").ValueOrThrow(() => new ArgumentException("No language parameter found"));
            _impersonate.GetActiveSessionId().MatchSome(activeSessionId =>
            {
                _defaultBrowserLauncher.Open(GetContactSupportUri(language), activeSessionId);
            });
        }

        private Uri GetContactSupportUri(string language)
        {
            // Defaults to en-us, and only the exact codes de, fr and it change it, so "es" or "DE"
            // open the en-us page. Every language opens the same article; only the locale segment
            // differs.
            string path = "en-us";
            switch (language)
            {
                case "de":
                    path = "de";
                    break;
                case "fr":
                    path = "fr";
                    break;
                case "it":
                    path = "it";
                    break;
            }
            return new Uri($"https://support.product.example/hc/{path}/articles/7812598507537");
        }
    }
}
