/*
 * Declares the service contract for reading and changing endpoint protection settings: telemetry
 * switches, logging, the default update URL, product type, OEM license, the prefix list, the WSC
 * expiration date and proxy settings. Every property pairs a getter with no Security attribute
 * with a setter that has one, so reading and writing a setting are marked at different levels. The
 * query-only methods OemCustomerUiPath, LicenseExpirationDate, GetWscExpirationDate and the two
 * prefix list getters carry no Security attribute.
 */
using System;
using System.Collections.Generic;
using Dalrotia.EndpointProtection;
using MessageRpc.Net;

namespace Dalrotia.EndpointProtection
{
    public interface IConfiguration
    {
        bool ErrorTelemetryEnabled
        {
            get;

            [Security(SecurityLevel.User)]
            set;
        }

        bool CrashTelemetryEnabled
        {
            get;

            [Security(SecurityLevel.User)]
            set;
        }

        string OemCustomerUiPath();

        string DefaultUpdateUrl
        {
            get;

            [Security(SecurityLevel.Admin)]
            set;
        }

        bool DebugLogEnabled
        {
            get;

            [Security(SecurityLevel.User)]
            set;
        }

        LogLevel EnabledLogLevel
        {
            get;

            [Security(SecurityLevel.User)]
            set;
        }

        /// <summary>
        /// Unsigned, so a negative maximum log size cannot be expressed.
        /// </summary>
        ulong LogMaxFileSize
        {
            get;

            [Security(SecurityLevel.User)]
            set;
        }

        string ProductType
        {
            get;

            [Security(SecurityLevel.User)]
            set;
        }

        /// <summary>
        /// Marked at the Custom level rather than User or Admin, and reports its outcome as an
        /// UpdateLicenseResult.
        /// </summary>
        [Security(SecurityLevel.Custom)]
        UpdateLicenseResult UpdateOemLicense(string newLicensePath);

        string LicenseExpirationDate();

        /// <summary>
        /// Lists the prefix list
        /// </summary>
        /// <returns>List of prefix list entries (PrefixListEntry)</returns>
        List<PrefixListEntry> PrefixList_Get();

        /// <summary>
        /// Lists the default prefix list
        /// </summary>
        /// <returns>List of prefix list entries (PrefixListEntry)</returns>
        List<PrefixListEntry> DefaultPrefixList_Get();

        /// <summary>
        /// Sets the prefix list
        /// </summary>
        /// <param name="prefixList">List of prefix list entries (prefix, isFile)</param>
        [Security(SecurityLevel.Admin)]
        void PrefixList_Set(List<PrefixListEntry> prefixList);

        /// <summary>
        /// Setting and removing the WSC expiration date are marked Admin, while reading it is not
        /// marked.
        /// </summary>
        [Security(SecurityLevel.Admin)]
        void SetWscExpirationDate(DateTime expirationDate);

        DateTime GetWscExpirationDate();

        [Security(SecurityLevel.Admin)]
        void RemoveWscExpirationDate();

        ProxySettings ProxySettings
        {
            get;

            [Security(SecurityLevel.Admin)]
            set;
        }

        /// <summary>
        /// Clears the proxy through a separate Admin-marked call, apart from assigning
        /// ProxySettings.
        /// </summary>
        [Security(SecurityLevel.Admin)]
        void ClearProxy();


        /// <summary>
        /// Obsolete with its error flag set to false, so callers get a compiler warning rather than
        /// an error.
        /// </summary>
        [Obsolete("This member is EOL and will be removed after 2027-12-31.", false )]
        bool SkipUpdateRevocationCheckFailures
        {
            get;

            [Security(SecurityLevel.Admin)]
            set;
        }

        /// <summary>
        /// Also obsolete with only a warning; unlike UpdateOemLicense it returns no result.
        /// </summary>
        [Obsolete("This member is EOL since 2024-12-31. It will be removed.", false)]
        [Security(SecurityLevel.Admin)]
        void UpdateLicense(string newLicensePath);
    }
}
