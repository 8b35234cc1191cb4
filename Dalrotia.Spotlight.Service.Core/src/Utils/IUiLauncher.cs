using System;

namespace Dalrotia.Spotlight.Service.Core.Utils
{
    /// <summary>
    /// Starts the main window in the active user's session, on the page or action asked for.
    /// </summary>
    public interface IUiLauncher
    {
        void StartMainUi();

        void ShowFirewallWelcomePage();

        void StartSecurityTab();

        void StartInstallAntivirus();

        void StartUserRegistrationFlow();

        void StartSmartScan();

        void StartInbox();

        void ShowVpnPage();

        void ShowAppStorePage();

        void ShowMainUiOverlayAlert(string messageId);

        /// <summary>
        /// Returns whether the main window took the link.
        /// </summary>
        bool TryOpenUrl(Uri url);

        void ShowSecureBrowserPage();

        /// <summary>
        /// Starts a smart scan with the window kept out of sight; returns whether it started.
        /// </summary>
        bool StartHiddenSmartScan();

        void ActivateMainUi();
    }
}
