/*
 * Gates software-updater actions behind the ExtendedProductPatches license feature and forwards
 * the updater service's auto-update and last-attempt events to its own subscribers. Starting
 * updates and enabling auto-update both go through DoLicensedAsync. That method runs the service
 * call at once when the feature is present; otherwise it runs an upsell flow and retries the call
 * only after a successful purchase. URL parameters for the flow come from factories, so they are
 * built only when the upsell runs. Disabling auto-update, cancelling queued updates and reading
 * the last attempt are never license-checked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using DryIocAttributes;
using JetBrains.Annotations;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Arguments.SoftwareUpdater;
using Dalrotia.Spotlight.Common.Interface.Connect;
using Dalrotia.Spotlight.Common.Interface.Licensing;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;
using Dalrotia.Spotlight.UI.Common.Url;
using Dalrotia.Spotlight.UI.ViewModels.Helper.Purchasing;
using Dalrotia.Spotlight.UI.ViewModels.Helper.Url;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.Services
{
    [UsedImplicitly]
    [ExportEx(typeof(IProductUpdater))]
    public class ProductUpdater : IProductUpdater
    {
        private readonly ISoftwareUpdaterServiceClient _softwareUpdaterServiceClient;
        private readonly ILicenseFeatureProvider _licenseFeatureProvider;
        private readonly IUpsellFlow _upsellFlow;
        private readonly IUrlParamsFactory _urlParamsFactory;
        private readonly ILicenseServiceClient _licenseServiceClient;

        public ProductUpdater(
            ISoftwareUpdaterServiceClient softwareUpdaterServiceClient,
            ILicenseFeatureProvider licenseFeatureProvider,
            IUpsellFlow upsellFlow,
            IUrlParamsFactory urlParamsFactory,
            ILicenseServiceClient licenseServiceClient)
        {
            _softwareUpdaterServiceClient = softwareUpdaterServiceClient;
            _licenseFeatureProvider = licenseFeatureProvider;
            _upsellFlow = upsellFlow;
            _urlParamsFactory = urlParamsFactory;
            _licenseServiceClient = licenseServiceClient;
            // Service events are relayed through OnAutoUpdateStateChanged and
            // OnLastUpdateAttemptChanged, so listeners here see changes made elsewhere as well as
            // the ones this class causes.
            softwareUpdaterServiceClient.AutoUpdateStateChanged += OnAutoUpdateStateChanged;
            softwareUpdaterServiceClient.LastUpdateAttemptChanged += OnLastUpdateAttemptChanged;
        }

        public event EventHandler<AutoUpdateState> AutoUpdateToggled;

        public event EventHandler<UpdateAttempt> LastUpdateAttemptChanged;

public async Task StartUpdateSingleAsync([NotNull] ProductIdentifier productId, Uri manualUpdateUri)
        {
            // A single product uses the upsell page factory, which carries manualUpdateUri as its
            // link parameter; on the licensed path manualUpdateUri is not used.
            await StartUpdateAsync(new[] { productId }, GetUpsellPageUrlParamsFactory(manualUpdateUri));
        }

public async Task StartUpdateMultipleAsync([NotNull] IEnumerable<ProductIdentifier> productIds)
        {
            await StartUpdateAsync(productIds, GetPlansPageUrlParamsFactory());
        }

public async Task SetAutoUpdateAsync(bool isEnabled, SettingChangeSource source)
        {
            if (!isEnabled)
            {
                _softwareUpdaterServiceClient.DisableAutoUpdate(
                    new SettingChangedSourceArgs
                    {
                        Source = source
                    });
                return;
            }

            if (!await DoLicensedAsync(
                    () =>
                    {
                        _softwareUpdaterServiceClient.EnableAutoUpdate(
                            new SettingChangedSourceArgs
                            {
                                Source = source
                            });
                    }, GetPlansPageUrlParamsFactory()))
            {
                // Reached when enabling did not happen: either the purchase did not succeed, or
                // the feature was still missing after it. The service's current state, which may
                // be null, is raised rather than the requested value.
                AutoUpdateToggled?.Invoke(this, _softwareUpdaterServiceClient.GetAutoUpdateState()?.State);
            }
        }

public void CancelQueuedUpdates()
        {
            _softwareUpdaterServiceClient.CancelQueuedUpdates();
        }

public Maybe<UpdateAttempt> GetLastUpdateAttempt()
        {
            return _softwareUpdaterServiceClient.GetLastUpdateAttempt().Attempt;
        }

private async Task StartUpdateAsync(
            [NotNull] IEnumerable<ProductIdentifier> productIds,
            [NotNull] Func<UrlParams> urlParamsFactory)
        {
            var args = new SoftwareUpdaterStartUpdateArgs
            {
                ProductIds = productIds.ToList()
            };

            await DoLicensedAsync(() => _softwareUpdaterServiceClient.EnqueueUpdate(args), urlParamsFactory);
        }

/// <summary>
/// Returns true only if the action ran. Example: the feature is missing, the upsell ends in Success
/// and the feature is now present, so the second DoLicensed call runs the action and returns true.
/// Any other purchase result returns false without running it.
/// </summary>
private async Task<bool> DoLicensedAsync(Action action, Func<UrlParams> urlParamsFactory)
        {
            if (DoLicensed(action))
            {
                return true;
            }

            // The factory is invoked only here, so parameters are built on the unlicensed path
            // alone.
            var purchaseResult = await _upsellFlow.RunAsync(urlParamsFactory.Invoke());
            return purchaseResult == PurchaseFlowResult.Success && DoLicensed(action);
        }

private bool DoLicensed(Action action)
        {
            // The feature is read on every call, so a license gained during the upsell flow is
            // seen by the second check.
            if (!_licenseFeatureProvider.HasFeature(LicenseFeature.ExtendedProductPatches))
            {
                return false;
            }

            action();
            return true;
        }

private Func<UrlParams> GetPlansPageUrlParamsFactory()
        {
            return () => _urlParamsFactory.CreatePurchaseUrlParams(UrlSource.SoftwareUpdater);
        }

private Func<UrlParams> GetUpsellPageUrlParamsFactory(Uri manualUpdateUri)
        {
            return () =>
            {
                var license = _licenseServiceClient.GetMainLicense()?.License;
                // license_id is filled only when the main license exists and IsPro() is true, else
                // null; link is the URL-encoded absolute URI, or an empty string when none was
                // given.
                var urlBuilder = new UrlQueryBuilder()
                    .Add("license_id", license?.IsPro() == true ? license.LicenseId : null)
                    .Add("link", manualUpdateUri == null ? string.Empty : WebUtility.UrlEncode(manualUpdateUri.AbsoluteUri));

                return new UrlParams(urlBuilder.Build())
                {
                    Type = UrlType.SwuUpsell,
                    Source = UrlSource.SoftwareUpdater
                };
            };
        }

private void OnAutoUpdateStateChanged(
            object sender,
            SoftwareUpdaterAutoUpdateStateChangedArgs e)
        {
            AutoUpdateToggled?.Invoke(this, e.State);
        }

private void OnLastUpdateAttemptChanged(
            object sender,
            SoftwareUpdaterLastUpdateAttemptChangedArgs e)
        {
            LastUpdateAttemptChanged?.Invoke(this, e.Attempt);
        }
    }
}
