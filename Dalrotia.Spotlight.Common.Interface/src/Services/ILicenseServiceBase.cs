/*
 * Reads the main license or a specific one, refreshes, starts verification and tracks a purchase.
 * LicenseChanged carries plain EventArgs, so listeners call GetMainLicense or GetLicense again.
 */
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using System;

namespace Dalrotia.Spotlight.Common.Interface.Services
{
    public interface ILicenseServiceBase
    {
        event EventHandler<EventArgs> LicenseChanged;

        LicenseResponse GetMainLicense();
        LicenseResponse GetLicense(LicenseServiceGetLicenseArgs args);
        DefaultResponse Refresh();
        DefaultResponse StartVerification(VerifyLicenseArgs args);
        DefaultResponse TrackPurchase();
    }
}
