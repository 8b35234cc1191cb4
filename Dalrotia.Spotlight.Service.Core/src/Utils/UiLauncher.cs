/*
 * Turns each UI request into a main UI launch with one or more command-line arguments. Enum values
 * convert implicitly to "/Name" arguments, and requests that carry a value build "/Name=value".
 * The methods that return bool report success as a launch return code above zero, and the others
 * discard that code.
 */
using Dalrotia.Spotlight.Common.Interface.CommandLine;
using DryIocAttributes;
using System;
using System.Net;
using Dalrotia.Spotlight.Service.Core.Interface.Utils;
using Dalrotia.Spotlight.Service.Core.Utils.CommandLine;

namespace Dalrotia.Spotlight.Service.Core.Utils
{
    [ExportEx(typeof(IUiLauncher))]
    [ExportEx(typeof(IAntivirusUiLauncher))]
    internal sealed class UiLauncher : ProcessLauncherBase, IUiLauncher, IAntivirusUiLauncher
    {
        public UiLauncher(Common.Utils.IImpersonate impersonate) : base(impersonate)
        {
        }
        public void StartMainUi()
        {
            StartMainUi(Array.Empty<CommandLineArgument>());
        }

        public void ShowFirewallWelcomePage()
        {
            StartMainUi(CommandLineActionId.ShowFirewallWelcomePage);
        }
        
        public void StartSecurityTab()
        {
            StartMainUi(CommandLineActionId.ShowSecurityTab);
        }

        public void StartInstallAntivirus()
        {
            StartMainUi(CommandLineActionId.ShowAntivirusInstallPage);
        }

        public bool ManageAntivirus()
        {
            var returnCode = StartMainUi(CommandLineActionId.ManageAntivirus);
            // A return code of zero or below gives false.
            return returnCode > 0;
        }

        public void StartAntivirusScan(string scanProfile)
        {
            // If scanProfile is empty or contains spaces or quotes, the constructor throws
            // ArgumentException before anything is launched.
            StartMainUi(new CommandLineArgument(CommandLineActionId.StartAntivirusScan, scanProfile));
        }

        public void StartUserRegistrationFlow()
        {
            StartMainUi(CommandLineActionId.StartUserRegistrationFlow);
        }

        public void StartSmartScan()
        {
            StartMainUi(CommandLineActionId.StartSmartScan);
        }

        public void StartInbox()
        {
            StartMainUi(CommandLineActionId.ShowInbox);
        }

        public void ShowVpnPage()
        {
            StartMainUi(CommandLineActionId.ShowVpnPage);
        }

        public void ShowAppStorePage()
        {
            StartMainUi(CommandLineActionId.ShowAppStorePage);
        }

        public void ShowMainUiOverlayAlert(string messageId)
        {
            // Two arguments are passed, the overlay alert and StartHidden. messageId follows the
            // same token rules as any other argument value.
            StartMainUi(new CommandLineArgument(CommandLineActionId.ShowMainUiOverlayAlert, messageId), CommandLineActionId.StartHidden);
        }

        public bool TryOpenUrl(Uri url)
        {
            // Encoding replaces characters such as ":" with "%3A" and "/" with "%2F", and also
            // encodes any quotes, so the value passes the token guard.
            var encodedUrl = WebUtility.UrlEncode(url.AbsoluteUri);
            var returnCode = StartMainUi(new CommandLineArgument(CommandLineActionId.OpenUrl, encodedUrl));

            return returnCode > 0;
        }

        public void ShowSecureBrowserPage()
        {
            StartMainUi(CommandLineActionId.ShowSecureBrowserPage);
        }

        public bool StartHiddenSmartScan()
        {
            // Passes StartHidden alongside the smart scan, so the scan starts without showing the
            // UI.
            var returnCode = StartMainUi(CommandLineActionId.StartSmartScan, CommandLineActionId.StartHidden);
            return returnCode > 0;
        }

        public void ActivateMainUi()
        {
            StartMainUi(CommandLineActionId.Activate);
        }
    }
}
