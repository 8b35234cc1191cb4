/*
 * Configures the Microsoft component installer base class for WebView2. Every dependency goes
 * straight to the base constructor, and this class supplies only the tracking id, the component
 * name and the silent install arguments. Downloading, signature checks, certificate installation,
 * file locking and attempt tracking are all left to the base class.
 */
using Dalrotia.Spotlight.Common.Updater.Installers.Certificates;
using Dalrotia.Spotlight.Common.Updater.Installers.Signature;
using Dalrotia.Spotlight.Common.Updater.Network;
using Dalrotia.Spotlight.Common.Updater.Tracking;
using Dalrotia.Spotlight.Common.Updater.UpdateBridge;
using Dalrotia.Spotlight.Common.Updater.Utils;

namespace Dalrotia.Spotlight.Common.Updater.Installers;

internal sealed class WebView2Installer : MicrosoftComponentInstaller
{
    public const string ComponentId = "webview2";

    public WebView2Installer(
        UpdateInfo info,
        ISignatureVerifier signatureVerifier,
        IUpdateDownloader updateDownloader,
        IProcessStarter processStarter,
        ICertificateInstaller certificateInstaller,
        IFileLocker fileLocker,
        IUpdateAttemptTracker updateAttemptTracker)
        : base(info, signatureVerifier, updateDownloader, processStarter, certificateInstaller, fileLocker, updateAttemptTracker)
    {
    }

    public override string TrackingComponentId => ComponentId;

    protected override string Component => "WebView2";
    protected override string Args => "/silent /install";
}
