using System;
using System.Collections.Generic;
using Dalrotia.EndpointProtection;
using MessageRpc.Net;

namespace Dalrotia.EndpointProtection
{
    /// <summary>
    /// This service controls Dalrotia's exploit protection driver.
    /// </summary>
    public interface IFirewall
    {
        /// <summary>
        /// Starts exploit protection.
        /// </summary>
        void Start();

        /// <summary>
        /// Stops exploit protection.
        /// </summary>
        [Security(SecurityLevel.Admin)]
        void Stop();

        /// <summary>
        /// Is exploit protection currently active?
        /// </summary>
        bool IsActive();

        /// <summary>
        /// Gets information about the exploit protection driver.
        /// </summary>
        FirewallRuntimeInfo RuntimeInfo();

        /// <summary>
        /// Starts the exploit protection network-sensor.
        /// </summary>
        void StartNetworkSensor();

        /// <summary>
        /// Stops the exploit protection network-sensor.
        /// </summary>
        [Security(SecurityLevel.Admin)]
        void StopNetworkSensor();

        /// <summary>
        /// Sets whether inspection of new connections is enabled.
        /// </summary>
        /// <param name="enable">Enables connection inspection</param>
        [Security(SecurityLevel.Admin)]
        void SetConnectionInspectEnabled(bool enable);

        /// <summary>
        /// Sets all connection allow and block rules; automatically calculates checksums.
        /// </summary>
        /// <param name="allowRules">List of connection allow rules</param>
        /// <param name="blockRules">List of connection block rules</param>
        [Security(SecurityLevel.Admin)]
        void SetConnectionInspectRules(List<ConnectionRule> allowRules, List<ConnectionRule> blockRules);

        /// <summary>
        /// Specifies the maximum number of milliseconds to inspect a connection and the associated action.
        ///
        /// NOTE: This configuration item is currently not used.
        /// </summary>
        /// <param name="timeout">Maximum duration of connection inspection in milliseconds</param>
        /// <param name="action">Associated action for connections that timed out</param>
        [Security(SecurityLevel.Admin)]
        void SetConnectionInspectTimeout(UInt64 timeout, RuleAction action);

        /// <summary>
        /// Reports the inspection result action for a specific inspection ID.
        /// </summary>
        /// <param name="inspectId">Identifier of inspection</param>
        /// <param name="action">Action associated with this inspection ID</param>
        [Security(SecurityLevel.Admin)]
        void SetConnectionInspectResult(string inspectId, RuleAction action);


        /// <summary>
        /// Fires whenever the endpoint firewall tries to start or stop.
        /// </summary>
        event EventHandler<ProtectionStatus> StatusChanged;

        /// <summary>
        /// Fires whenever an application inspection is requested by the endpoint firewall.
        /// </summary>
        event EventHandler<FirewallAlert> AppInspectEvent;

        /// <summary>
        /// Fires whenever a new connection is to be inspected by the endpoint firewall.
        /// </summary>
        event EventHandler<ConnectionAlert> ConnectionInspectEvent;

        /// <summary>
        /// Fires whenever a alert message is to be send by the endpoint firewall.
        /// </summary>
        event EventHandler<FirewallAlert> NetMessageEvent;

        /// <summary>
        /// Fires whenever an IDS alert occurs.
        /// </summary>
        event EventHandler<IdsAlert> IdsAlertEvent;

        /// <summary>
        /// Opens and returns an enumeration token pointing to the start of the exploit protection logs.
        /// Reader will be allocated and all `FirewallEventsNext()` must now be directed at this opaque
        /// token value.
        /// </summary>
        /// <remarks>
        /// This will also implicitly create a reader that will continuously read the log file and
        /// buffer the combined output for all readers in main memory. To free the reader use 
        /// `FirewallEventsStopEnumeration()` or `FirewallEventsNext()` until there are no more
        /// logs available.
        /// 
        /// NOTE: To maximize performance, new readers should be started directly from
        /// the end of the current log file, however, it is recommended that the enumeration token is
        /// started from before the desired items, followed by a call to `FirewallEventsSeek()` to
        /// quickly skip the desired items, see second example below.
        /// 
        /// **PLEASE NOTE that different applications should use different filters or should change the
        /// filter when the application comes to the foreground (or from the background) in order to
        /// avoid race-conditions.**
        /// </remarks>
        /// <example>
        ///     Enumerate all malware scans logs:
        /// <code>
        /// var enumToken = FirewallEventsStartEnumeration("GREP=malware");
        /// var logs = FirewallEventsNext(enumToken, Int32.MaxValue);
        /// FirewallEventsStopEnumeration(enumToken);
        /// 
        /// // Process logs ...
        /// </code>
        /// </example>
        /// <example>
        ///     Enumerate last 100 logs that are not prod_inf:
        /// <code>
        /// var enumToken = FirewallEventsStartEnumeration("GREP_V=prod_inf");
        /// if (FirewallEventsSeek(enumToken, -100)) {
        ///     var logs = FirewallEventsNext(enumToken, Int32.MaxValue);
        ///     FirewallEventsStopEnumeration(enumToken);
        ///     // Process logs ...
        /// }
        /// </code>
        /// </example>
        /// <param name="filter">Shell-style GREP variant to filter through logs (application side):
        /// This string follows the syntax:
        ///      "&lt;command&gt;=&lt;param1&gt; [&lt;command&gt;=&lt;param2&gt; ...]",
        /// where command is any of: INCLUDE, INCLUDE_W, INIT_FROM, GREP, GREP_W, GREP_V,
        /// GREP_W_V, FILTER, SINCE, BEFORE;
        /// with "INCLUDE" being the last command, if present, taking all remaining parameters,
        /// provided in the call, as log file name(s). Note that "INCLUDE_W" is transformed
        /// into "INCLUDE" underwater. "SINCE" and "BEFORE" allow specifying date/time in milliseconds
        /// since the epoch (1.1.1970).
        /// Each line is tested against the provided GREP patterns until first
        /// conjunctive match (subsequent patterns are NOT processed).
        /// It is up to the application how many commands are to be chained in a query,
        /// however, each command must NOT appear more than once.
        /// </param>
        /// <returns>Enumeration token for passing to `FirewallEventsNext`, reader is allocated</returns>
        String FirewallEventsStartEnumeration(String filter);

        /// <summary>
        /// Returns count log entries in reverse order from the head enumeration of logs starting from
        /// the provided token and advances the enumeration. The reader allocated by the call to
        /// `FirewallEventsStartEnumeration()` that generated the given enumeration token is
        /// de-allocated if there are no more logs after the last returned item.
        /// (The enumeration token remains valid.)
        /// It is not an error to call `FirewallEventsNext()` after it returns 0 items.
        /// </summary>
        /// <example>
        ///     Enumerate all malware scans logs:
        /// <code>
        /// var enumToken = FirewallEventsStartEnumeration("GREP=malware");
        /// var logBatch1 = FirewallEventsNext(enumToken, 10);
        /// var logBatch2 = FirewallEventsNext(enumToken, 10);
        /// var reachedTheEnd = logBatch2.Count &lt; 10;
        /// FirewallEventsStopEnumeration(enumToken);
        /// 
        /// // Process logBatch1 and logBatch2 ...
        /// // Remember that the last log batch could be empty.
        /// </code>
        /// </example>
        /// <param name="enumToken">Enumeration token allocating a reader previously returned by
        ///     `FirewallEventsStartEnumeration()`.</param>
        /// <param name="maxItems">Maximum number of items to retrieve.</param>
        /// <returns>Log entries in reverse order from the provided token with updated enumToken according
        /// to the number of retrieved items. If the end of logs is reached, the number of retrieved items
        /// may be lower than the provided <paramref name="maxItems"/>.
        /// </returns>
        List<String> FirewallEventsNext(String enumToken, Int32 maxItems);

        /// <summary>
        /// Advances a valid enumeration by skipping a given number of entries forwards or backwards
        /// and returns whether the new position is valid, reader dealloc in case of failure.
        /// </summary>
        /// <example>
        ///     Enumerate last 100 dirty logs:
        /// <code>
        /// var enumToken = FirewallEventsStartEnumeration("GREP_V=prod_inf");
        /// if (FirewallEventsSeek(enumToken, -100)) {
        ///     var logs = FirewallEventsNext(enumToken, Int32.MaxValue);
        ///     FirewallEventsStopEnumeration(enumToken);
        /// } else { // No dirty logs at all!
        ///     FirewallEventsStopEnumeration(enumToken);
        /// }
        /// </code>
        /// </example>
        /// <param name="enumToken">Enumeration token allocating a reader previously returned by
        ///     `FirewallEventsStartEnumeration()`.</param>
        /// <param name="skip">Number of entries to skip forward or backwards.</param>
        /// <returns>True if log entry at <paramref name="skip"/> is valid, otherwise false and no other dealloc
        /// takes place, except ENUMERATION_TOKEN_INVALID that deallocates any enumeration.</returns>
        Boolean FirewallEventsSeek(String enumToken, Int32 skip);

        /// <summary>
        /// Stops the enumeration by freeing the reader if it was not deallocated before.
        /// Note that the enumeration token remains valid, though, and can be passed into any
        /// other valid call when starting an enumeration.
        /// In case the enumeration is already de-allocated, this becomes a no-op.
        /// </summary>
        /// <example>
        ///     Enumerate all malware scans logs:
        /// <code>
        /// var enumToken = FirewallEventsStartEnumeration("GREP=malware");
        /// var logBatch1 = FirewallEventsNext(enumToken, 10);
        /// var logBatch2 = FirewallEventsNext(enumToken, 10);
        /// var reachedTheEnd = logBatch2.Count &lt; 10;
        /// FirewallEventsStopEnumeration(enumToken);
        /// 
        /// // Process logBatch1 and logBatch2 ...
        /// // Remember that the last log batch could be empty.
        /// </code>
        /// </example>
        /// <param name="enumToken">Enumeration token allocating a reader previously returned by
        ///     `FirewallEventsStartEnumeration()`.</param>
        void FirewallEventsStopEnumeration(String enumToken);
    }

    /// <summary>
    /// Each list has its own Get, Add and Remove calls and there is no bulk setter. A client must
    /// change a list one entry at a time, and every Add and Remove is Admin while every Get is
    /// unmarked. ConfigurationChanged is a plain EventHandler with no payload, so a listener cannot
    /// learn from the event what changed and has to read again the members it depends on.
    /// </summary>
    public interface INetProtectionConfigurator
    {
        /// <summary>
        /// Allow domain by name.
        /// </summary>
        List<string> AllowedDomains_Get();

        /// <summary>
        /// Allow domain by name.
        /// </summary>
        [Security(SecurityLevel.Admin)]
        void AllowedDomains_Add(string domain);

        /// <summary>
        /// Allow domain by name.
        /// </summary>
        [Security(SecurityLevel.Admin)]
        void AllowedDomains_Remove(string domain);

        /// <summary>
        /// Deny domain by name.
        /// </summary>
        List<string> DeniedDomains_Get();

        /// <summary>
        /// Deny domain by name.
        /// </summary>
        [Security(SecurityLevel.Admin)]
        void DeniedDomains_Add(string domain);

        /// <summary>
        /// Deny domain by name.
        /// </summary>
        [Security(SecurityLevel.Admin)]
        void DeniedDomains_Remove(string domain);

        /// <summary>
        /// List of URLs that should be allowed at all costs.
        /// </summary>
        List<string> AllowedUrls_Get();

        /// <summary>
        /// Add the URL to the list of allowed URLs
        /// </summary>
        [Security(SecurityLevel.Admin)]
        void AllowedUrls_Add(string url);

        /// <summary>
        /// Remove the URL from the list of allowed URLs
        /// </summary>
        [Security(SecurityLevel.Admin)]
        void AllowedUrls_Remove(string url);

        /// <summary>
        /// Get the list of all denied web threat categories.
        /// </summary>
        List<uint> DeniedWebCategories_Get();

        /// <summary>
        /// Add a web threat that should be detected and denied, i.e. potential
        /// viruses or malware-distributing URLs.
        /// </summary>
        [Security(SecurityLevel.Admin)]
        void DeniedWebCategories_Add(uint category);

        /// <summary>
        /// Remove a web threat that should be detected and denied, i.e. potential
        /// viruses or malware-distributing URLs.
        /// </summary>
        [Security(SecurityLevel.Admin)]
        void DeniedWebCategories_Remove(uint category);

        /// <summary>
        /// List of app paths that should be allowed at all costs.
        /// </summary>
        List<string> AllowedAppFullPaths_Get();

        /// <summary>
        /// Add the app path to the list of allowed app paths
        /// </summary>
        [Security(SecurityLevel.Admin)]
        void AllowedAppFullPaths_Add(string path);

        /// <summary>
        /// Remove the app path from the list of allowed app paths
        /// </summary>
        [Security(SecurityLevel.Admin)]
        void AllowedAppFullPaths_Remove(string path);

        /// <summary>
        /// List of app names that should be allowed at all costs.
        /// </summary>
        List<AppName> AllowedAppNames_Get();

        /// <summary>
        /// Add the app name to the list of allowed app names
        /// </summary>
        [Security(SecurityLevel.Admin)]
        void AllowedAppNames_Add(AppName appName);

        /// <summary>
        /// Remove the app name from the list of allowed app names
        /// </summary>
        [Security(SecurityLevel.Admin)]
        void AllowedAppNames_Remove(AppName appName);

        #region Message Forms
        /// <summary>
        /// Allows to customize the message shown when a blacklisted site is visited
        /// </summary>
        string BlockingPageOnBlacklisted
        {
            // Write-only: the contract has no getter. A client can replace this page but cannot
            // read the current one back, so anything that has to restore it must keep its own
            // copy.
            [Security(SecurityLevel.Admin)]
            set;
        }
        
        /// <summary>
        /// Allows to customize the message shown when a virus gets detected by on-access scanning
        /// </summary>
        string BlockingPageOnFileDetection
        {
            // Write-only like the other blocking pages, with an Admin setter.
            [Security(SecurityLevel.Admin)]
            set;
        }
        
        /// <summary>
        /// Allows to customize the message shown when a website falls into a denied web threat category
        /// (selective category blocking)
        /// </summary>
        string BlockingPageOnAucCategoryDetection
        {
            // Applies to the categories held by DeniedWebCategories_Add and
            // DeniedWebCategories_Remove. Write-only, with an Admin setter.
            [Security(SecurityLevel.Admin)]
            set;
        }

        /// <summary>
        /// Allows to customize the message shown when it is blocked by a request
        /// </summary>
        string BlockingPageOnRequest
        {
            // Write-only, with an Admin setter.
            [Security(SecurityLevel.Admin)]
            set;
        }

        /// <summary>
        ///  Web Protection SSL Inspection root certificate subject.
        /// </summary>
        string RootCertificateSubject
        {
            // Write-only. Unlike the four blocking-page setters in this region, this setter
            // carries no Security level.
            set;
        }
        #endregion

        /// <summary>
        ///  Web Protection SSL Inspection setting.
        /// </summary>
        bool SslInterception
        {
            get;

            // Admin only. SslInterceptRecommendedAppsOnly and SslInterceptAllDomains below are
            // separate Admin flags.
            [Security(SecurityLevel.Admin)]
            set;
        }

        /// <summary>
        ///  Web Protection SSL Inspection.
        ///  Uses internal heuristic to determine which traffic from browsers will be intercepted.
        ///  [WARNING] if `sslIntercept` is false, this setting does nothing.
        /// </summary>
        bool SslInterceptRecommendedAppsOnly
        {
            get;

            // Admin only, while NotifyRecommendedRequestsOnly, which also deals with the
            // recommendation heuristic, is User-level.
            [Security(SecurityLevel.Admin)]
            set;
        }

        /// <summary>
        /// Web Protection timeout for blocking callbacks from FoxiProxy.
        /// If the callback does not respond within given time, the default Web Protection action is applied.
        /// </summary>
        int CallbackTimeoutMilliseconds
        {
            // The value is in milliseconds in an int. For example, 5000 waits five seconds before
            // the default Web Protection action applies, and int.MaxValue, 2,147,483,647 ms, is
            // about 24.8 days.
            get;

            // User level, lower than the Admin-level Web Protection switches in this interface. A
            // non-admin client can change how long blocking callbacks are awaited.
            [Security(SecurityLevel.User)]
            set;
        }

        /// <summary>
        /// Notification requests only if the result of Web Protection guessing
        /// application is  in the "Recommendation" range
        /// </summary>
        bool NotifyRecommendedRequestsOnly
        {
            get;

            // User level, like CallbackTimeoutMilliseconds. It changes which requests cause
            // notifications, not which traffic is intercepted.
            [Security(SecurityLevel.User)]
            set;
        }

        /// <summary>
        ///  Web Protection SSL Inspection setting. DANGEROUS.
        ///  Uses internal heuristic and whitelist to determine which traffic from browsers will be intercepted.
        ///  [WARNING] if `sslIntercept` is false, this setting does nothing.
        /// </summary>
        bool SslInterceptAllDomains
        {
            get;

            // Admin only. It sits beside SslInterceptRecommendedAppsOnly as a separate flag, and
            // this contract does not define how the two combine when both are true.
            [Security(SecurityLevel.Admin)]
            set;
        }

        /// <summary>
        ///  Web Protection LAN Scanning is enabled or not. Disabled by default
        ///  Enabling it - enables scanning from IP-range 127.0.0.1/24 as well
        /// </summary>
        bool LocalNetworkScan
        {
            get;

            // Admin only. The comment above gives false as the default, so LAN scanning is off
            // until this is set.
            [Security(SecurityLevel.Admin)]
            set;
        }

        /// <summary>
        ///  Web Protection Cloud Lookup service is enabled or not. Enabled by default
        /// </summary>
        bool IsUrlCloudScanEnabled
        {
            get;

            // Admin only. The comment above gives true as the default, so cloud lookup is on until
            // this is set to false.
            [Security(SecurityLevel.Admin)]
            set;
        }

        /// <summary>
        /// Configures minimal and maximum nesting depths and maximum archive size for successful scan
        /// </summary>
        ArchivesSettings ArchiveSettings
        {
            get;

            // Admin only. One set replaces the minimum depth, the maximum depth and the maximum
            // archive size together.
            [Security (SecurityLevel.Admin)]
            set;
        }

        /// <summary>
        /// Configuration Changed event.
        /// </summary>
        event EventHandler ConfigurationChanged;
    }
}
