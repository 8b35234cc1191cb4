/*
 * Scans and cleans browser cookies through a native library reached via INativeLibraryHelper.
 * Initialize loads the library once and registers the application and session with it. ReadCookies
 * starts the library's scan with ScanCallback, which turns each cookie item into a
 * NativeCookieInfo and keeps those that pass the filter. DeleteCookie maps such a record back into
 * a scan item for the library's clean call. The filter, token and result list are fields set anew
 * by each ReadCookies call and read by the callback. Dispose unloads the library.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.OptimizerNativeApi;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Cookies.Backend.CookieInfos;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Cookies.Backend.CookieManagers
{
    /// <summary>
    ///     This ICookieManager is used to clean the browser cookies using a native library.
    /// </summary>
    [ExportEx(typeof(ICookieManager))]
    public sealed class NativeCookieManager : ICookieManager
    {
        /// <summary>
        /// These numeric codes are passed to the native library. CookiesContentType is both the
        /// item type ScanCallback keeps and the type set on items sent for cleaning.
        /// </summary>
        private const int OptimizerApplicationId = 5;
        private const int BrowserPrivacyScanCriteria = 1;
        private const int CookiesContentType = 3;

        private readonly ILogger _logger = LoggerFactory.GetLogger<NativeCookieManager>();
        private readonly INativeLibraryHelper _nativeLibrary;

        private CancellationToken _cancellationToken;
        private Func<CookieInfo, bool> _filter;
        private List<NativeCookieInfo> _cookies;

        /// <summary>
        /// This variable is used to avoid doing unique queries on each entry from a blocked database
        /// </summary>
        private string _lastFailedDatabase = string.Empty;

        private bool _isInitialized;

        public NativeCookieManager(INativeLibraryHelper nativeLibrary)
        {
            _nativeLibrary = nativeLibrary;
        }

        public Type SupportedCookieInfoType => typeof(NativeCookieInfo);

        public void Initialize(int sessionId)
        {
            if (_isInitialized)
            {
                // Prevent double initialization
                return;
            }

            try
            {
                // If loading fails, the method returns quietly and leaves the manager
                // uninitialized, so ReadCookies returns nothing and DeleteCookie returns false.
                var loaded = _nativeLibrary.Load(OptimizerApplicationId);
                if (!loaded)
                {
                    return;
                }

                _logger.Verbose("Native library loaded for session {SessionId}", sessionId);

                // Missing delegates are skipped through ?., and the manager still counts as
                // initialized.
                _nativeLibrary.GetDelegate<ApiCommon.CommonV1SetApplication>()?.Invoke(OptimizerApplicationId);
                _nativeLibrary.GetDelegate<ApiSession.SessionV1Load>()?.Invoke(ProductDefinitions.ProductName, sessionId);

                _isInitialized = true;
            }
            catch (Exception exception)
            {
                _logger.Error(exception, "Couldn't initialize Native library");
            }
        }

        public IEnumerable<CookieInfo> ReadCookies(Func<CookieInfo, bool> filter, CancellationToken cancellationToken)
        {
            if (!_isInitialized)
            {
                return Enumerable.Empty<CookieInfo>();
            }

            _filter = filter;
            _cancellationToken = cancellationToken;
            // Each call gets a fresh list, which ScanCallback fills and which is then returned.
            _cookies = new List<NativeCookieInfo>();

            try
            {
                // GetDirectoryName drops the file name and a backslash is appended, so the library
                // gets a folder path ending in a separator.
                var sdfLocation = Path.GetDirectoryName(_nativeLibrary.FileName()) + "\\"; //sdf files are placed in the same folder as the library dll
                _logger.Verbose("SDF location: {SdfLocation}", sdfLocation);

                // If the scan delegate is missing, nothing is scanned and an empty list is
                // returned. A scan error is logged, and cookies gathered before it are still
                // returned.
                _nativeLibrary.GetDelegate<ApiPrivacy.BrowserPrivacyV2Scan>()?.Invoke(BrowserPrivacyScanCriteria, ScanCallback, sdfLocation);
            }
            catch (Exception exception)
            {
                _logger.Error(exception, "Scan browsers with native library error");
            }

            return _cookies;
        }

        public bool DeleteCookie(CookieInfo cookie)
        {
            if (!_isInitialized)
            {
                return false;
            }

            try
            {
                return DeleteCookieItem(cookie);
            }
            catch (Exception exception)
            {
                _logger.Error(exception, "Delete cookies with native library error");
            }

            return false;
        }

        public void Dispose()
        {
            if (!_isInitialized)
            {
                return;
            }
            // Unloading happens only after a successful Initialize, so a second Dispose does
            // nothing.
            _nativeLibrary.Unload();
            _isInitialized = false;
            _logger.Verbose("Native library unloaded");
        }

        private bool ScanCallback(ApiPrivacy.BrowserPrivacyV1ScanItem item)
        {
            // Returns false once cancellation is requested, and true otherwise, including for
            // skipped non-cookie items.
            if (_cancellationToken.IsCancellationRequested)
            {
                _logger.Verbose("Scan is cancelled");
                return false;
            }

            if (item.Content != CookiesContentType)
            {
                return true;
            }

            // The database value becomes Domain and the database name becomes FileName, while name
            // and data stay empty. DeleteCookieItem maps these fields back into the clean item.
            var foundItem = new NativeCookieInfo(item.Browser, item.DatabaseValue, string.Empty, string.Empty, item.DatabaseName, item.DatabaseFormat, item.DatabaseQuery, item.DatabaseTreatAsFile);
            if (_filter(foundItem))
            {
                _cookies.Add(foundItem);
            }

            return true;
        }

        private bool DeleteCookieItem(CookieInfo cookieInfo)
        {
            // A case-insensitive match with the last database whose clean failed returns false
            // without calling the library. Only one database is remembered, and a later success
            // does not clear it.
            if (_lastFailedDatabase.Equals(cookieInfo.FileName, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            // Records produced by other managers are rejected here.
            if (!(cookieInfo is NativeCookieInfo item))
            {
                return false;
            }

            _logger.Verbose("Deleting cookie entry {FileName} {Domain}", item.FileName, item.Domain);

            try
            {
                var bpItem = new ApiPrivacy.BrowserPrivacyV1ScanItem
                {
                    Browser = string.Empty,
                    Content = CookiesContentType,
                    Checked = true,
                    DatabaseName = item.FileName,
                    DatabaseSize = 0,
                    DatabaseFormat = item.DatabaseFormat,
                    DatabaseValue = item.Domain,
                    DatabaseQuery = item.Query,
                    DatabaseTreatAsFile = item.TreatAsFile
                };

                // A missing delegate gives null, which, like false, marks the database as failed.
                // The exception thrown next is caught just below, so callers only see false.
                bool? solveResult = _nativeLibrary.GetDelegate<ApiPrivacy.BrowserPrivacyV2CleanItem>()?.Invoke(bpItem);
                if (solveResult == true)
                {
                    return true;
                }

                _lastFailedDatabase = item.FileName;
                throw new Exception("query failed, db " + _lastFailedDatabase + " is possibly blocked");
            }
            catch (Exception exception)
            {
                _logger.Error(exception, "Cookie deletion error");
                return false;
            }
        }
    }
}
