/*
 * Names where an install request came from; InstallArgs defaults it to UI.
 */
using System;

namespace Dalrotia.Spotlight.Plugin.SecureBrowser.Interface.Common
{
    [Serializable]
    public enum RunSource
    {
        UI,
        Update,
        NcpInstallOffer,
        Installer,
        VpnPurchaseConfirmation
    }
}
