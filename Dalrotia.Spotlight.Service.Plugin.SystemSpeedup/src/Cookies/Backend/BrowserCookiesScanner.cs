/*
 * Runs an in-process cookie scan over every injected ICookieManager and raises OnItemFound for
 * each cookie that passes a domain filter. ScanBrowsers loads the tracking-domain set once per
 * call and initializes all managers for the session. It then reads each manager in turn, with
 * IsSuspiciousDomain as the filter. Whether that filter limits results to listed tracking domains
 * is fixed once, in the constructor, from the product feature set. Dispose disposes the managers,
 * so the scanner owns their lifetime.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading;
using Dalrotia.Spotlight.Common.Interface.Definitions;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Core.Features;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Cookies.Backend.CookieInfos;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Cookies.Backend
{
    [ExportEx(typeof(IBrowserCookiesScanner))]
    [TransientReuse]
    public sealed class BrowserCookiesScanner : IBrowserCookiesScanner
    {
        private readonly IDefinitionFile _definitionFile;
        private readonly IEnumerable<ICookieManager> _cookieManagers;
        private readonly bool _trackingDomainsOnly;
        private readonly ILogger _logger = LoggerFactory.GetLogger<BrowserCookiesScanner>();
        private bool _busy;

        public BrowserCookiesScanner(IDefinitionFile definitionFile,
                                     IEnumerable<ICookieManager> cookieManagers,
                                     IProductFeatureSet featureSet)
        {
            _definitionFile = definitionFile;
            _cookieManagers = cookieManagers;
            // Contains returns a nullable result, and a null answer counts as the feature being
            // off, so every cookie is then reported.
            _trackingDomainsOnly = featureSet.Contains("SmartScanTrackingCookiesOnly") ?? false;
        }

        public event EventHandler<CookieFoundEventArgs> OnItemFound;

        /// <summary>
        /// Returns false only when a scan on this instance is already in progress. A scan that
        /// throws is logged and still returns true.
        /// </summary>
        public bool ScanBrowsers(int sessionId, CancellationToken cancellationToken)
        {
            // Prevent multiple parallel usages
            if (_busy)
            {
                return false;
            }
            _busy = true;

            try
            {
                var trackingDomains = LoadTrackingDomains();

                // Every manager is initialized for the session before the first one is read.
                _cookieManagers.ForEach(c => c.Initialize(sessionId));

                foreach (var cookieManager in _cookieManagers)
                {
                    // The cancellation token is only handed to the managers, and this loop does
                    // not check it, so stopping early depends on each manager.
                    foreach (var item in cookieManager.ReadCookies(
                        c => IsSuspiciousDomain(trackingDomains, c),
                        cancellationToken))
                    {
                        _logger.Verbose("Found cookie entry \"{Domain}\" in {FileName} ({BrowserName})",
                            item.Domain, item.FileName, item.BrowserName);
                        OnItemFound?.Invoke(this, new CookieFoundEventArgs(item));
                    }
                }
            }
            catch (Exception exception)
            {
                _logger.Error(exception, "Scan browsers error");
            }

            // This line is reached after both success and a caught exception, so the busy flag is
            // cleared once a scan finishes.
            _busy = false;
            return true;
        }

        public void Dispose()
        {
            _cookieManagers.ForEach(c => c.Dispose());
        }

        private HashSet<string> LoadTrackingDomains()
        {
            // The definition file is read from the application base directory. Empty or whitespace
            // content yields an empty set, which under the tracking-only setting lets no cookie
            // through.
            var sdfContent = _definitionFile.ReadText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PrivacyCookies.sdf"));
            var domainEntries = !string.IsNullOrWhiteSpace(sdfContent)
                                    ? sdfContent.Split(new[] {Environment.NewLine}, StringSplitOptions.None)
                                    : Enumerable.Empty<string>();
            var trackingDomains = new HashSet<string>(domainEntries);
            _logger.Verbose("{Count} tracking domains loaded from sdf", trackingDomains.Count);
            return trackingDomains;
        }

        private bool IsSuspiciousDomain(HashSet<string> trackingDomains, CookieInfo cookie)
        {
            // With the tracking-only setting off, every cookie passes. Otherwise leading dots and
            // trailing slashes are stripped before the lookup, e.g. ".ads.example.com/" becomes
            // "ads.example.com", so the set must hold exact bare domains.
            return !_trackingDomainsOnly || trackingDomains.Contains(cookie.Domain.TrimStart('.').TrimEnd('/'));
        }
    }

    public class CookieFoundEventArgs : EventArgs
    {
        public CookieFoundEventArgs(CookieInfo item)
        {
            Item = item;
        }

        public CookieInfo Item { get; }
    }
}
