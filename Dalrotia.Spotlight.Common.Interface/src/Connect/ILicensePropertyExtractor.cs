/*
 * Reads expiry facts from a LicenseBase: whether it has expired and how long remains until it
 * does.
 */
using System;
using Dalrotia.Acp.Resources.Common;

namespace Dalrotia.Spotlight.Common.Interface.Connect
{
    public interface ILicensePropertyExtractor
    {
        bool IsExpired(LicenseBase license);

        TimeSpan GetTimeUntilExpiration(LicenseBase license);
    }
}
