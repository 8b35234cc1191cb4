/*
 * Declares a license lifetime view: the source license, the expiration date as a string and an
 * ExpiresIn TimeSpan.
 */
using System;
using Dalrotia.Acp.Resources.ConnectClient;

namespace Dalrotia.Spotlight.Service.Core.Services.Licensing
{
    public interface ILicenseLifetimeInformation
    {
        LicenseInformation OriginalLicense { get; }

        string ExpirationDate { get; }

        TimeSpan ExpiresIn { get; }
    }
}
