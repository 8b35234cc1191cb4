/*
 * Works out which issue types can be reported. It gathers every type declared by the registered
 * scanner resolvers, then removes those excluded by the main license, those excluded by global
 * settings and those not yet available. License changes are relayed as SupportedIssueTypesChanged
 * so callers know to ask again. Nothing is cached, so each call re-reads the license, the settings
 * and the resolvers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Service.Core.Features;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using Dalrotia.Spotlight.Service.Licensing;
using Dalrotia.Spotlight.Service.Plugin.Interface;
using DryIoc;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Core.Services
{
    [ExportEx(typeof(IIssueTypeProvider))]
    public partial class IssueTypeProvider : IIssueTypeProvider
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<IssueTypeProvider>();

        private readonly IGlobalSettings _settings;
        private readonly IProductFeatureSet _featureSet;
        private readonly ILicenseProvider _licenseProvider;
        /// <summary>
        /// Because this is lazy, the resolvers are resolved when GetSupportedIssueTypes first
        /// enumerates them rather than at construction.
        /// </summary>
        private readonly LazyEnumerable<IIssueScannerResolver> _scannerResolvers;

        public IssueTypeProvider(IGlobalSettings settings, IProductFeatureSet featureSet, ILicenseProvider licenseProvider, LazyEnumerable<IIssueScannerResolver> scannerResolvers)
        {
            _settings = settings;
            _featureSet = featureSet;
            _licenseProvider = licenseProvider;
            _scannerResolvers = scannerResolvers;

            // The handler ignores the license event's arguments and always raises with
            // EventArgs.Empty.
            _licenseProvider.LicenseChanged += (s, a) => SupportedIssueTypesChanged?.Invoke(this, EventArgs.Empty);
        }


        public event EventHandler SupportedIssueTypesChanged;


        public IReadOnlyList<IssueType> GetSupportedIssueTypes()
        {
            var license = _licenseProvider.GetMainLicense();

            // The hash set removes duplicates when two resolvers declare the same issue type.
            var allIssueTypes = _scannerResolvers.SelectMany(scannerResolvers => scannerResolvers.SupportedIssueTypes).ToHashSet();

            // Each exclusion is materialized once, so the same lists are both logged and
            // subtracted.
            var issueTypesExcludedBySettings = GetIssueTypesExcludedBySettings().ToList();
            var issueTypesExcludedByLicense = GetIssueTypesExcludedByLicense(license).ToList();
            var issueTypesNotYetAvailable = GetNotYetAvailableIssuesTypes().ToList();

            _logger.Debug("Excluded by settings: {Settings}, license: {IssueTypes} ({License}), yet not available: {NotAvailable}",
                issueTypesExcludedBySettings,
                issueTypesExcludedByLicense,
                license.LicenseId,
                issueTypesNotYetAvailable);

            // Except also yields only distinct values. For example, resolvers declaring {A,
            // CampaignInfo, IdentityAssistantInactive}, with the breach monitor excluded by
            // settings and no license exclusions, give {A}.
            return allIssueTypes
                .Except(issueTypesExcludedByLicense)
                .Except(issueTypesExcludedBySettings)
                .Except(issueTypesNotYetAvailable)
                .ToArray();
        }


        /// <summary>
        /// These types are held back whatever the license or settings say; today that is only
        /// CampaignInfo.
        /// </summary>
        private static IEnumerable<IssueType> GetNotYetAvailableIssuesTypes()
        {
            yield return IssueType.CampaignInfo;
        }

        private IEnumerable<IssueType> GetIssueTypesExcludedBySettings()
        {
            // The identity assistant type is excluded when the ExcludeBreachMonitor setting is
            // true (its default is false), or when Contains gives anything other than true for the
            // integrated identity assistant feature.
            if (_settings.Read(SettingsSections.SmartScan, "ExcludeBreachMonitor", false) || _featureSet.Contains("IntegratedIdentityAssistant") != true)
            {
                yield return IssueType.IdentityAssistantInactive;
            }
        }
    }
}
