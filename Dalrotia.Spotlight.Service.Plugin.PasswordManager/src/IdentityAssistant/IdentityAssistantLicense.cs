/*
 * Answers whether identity assistance is licensed, either through a bundle feature flag or through
 * a standalone license fetched from the backend, and signals license changes on Feed. The
 * constructor wires one handler to two sources: the message broker's license resource and the main
 * license feed. That handler only pushes a Unit, so subscribers must call HasBundleLicense or
 * HasStandaloneLicenseAsync again to learn the new state. The standalone check queries the backend
 * on every call and counts any unexpired license. Dispose releases both registrations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Dalrotia.Acp;
using Dalrotia.Acp.Messages;
using Notification = Dalrotia.Acp.Messages.Notification;
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Acp.Resources.ConnectServices;
using Dalrotia.Spotlight.Common.Interface.Licensing;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.ConnectServicesClient.JsonApi.Secure;
using Dalrotia.Spotlight.Service.Licensing;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.PasswordManager.IdentityAssistant
{
    [ExportEx(typeof(IIdentityAssistantLicense))]
    internal sealed class IdentityAssistantLicense : IIdentityAssistantLicense
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<IdentityAssistantLicense>();
        private readonly ILicenseFeatureProvider _licenseFeatureProvider;
        /// <summary>
        /// Carries no data; each OnNext only tells subscribers that license state may have changed.
        /// </summary>
        private readonly Subject<Unit> _licenseSubject = new Subject<Unit>();
        private readonly IAcpMessageBroker _acpMessageBroker;
        private readonly ISecureApiService<License> _licenseApiService;

        private readonly string _subscriptionId;
        private readonly IDisposable _mainLicenseFeedSubscription;

        public IdentityAssistantLicense(
            ILicenseFeatureProvider licenseFeatureProvider,
            IAcpMessageBroker acpMessageBroker,
            ISecureApiService<License> licenseApiService,
            ILicenseProvider licenseProvider)
        {
            _licenseFeatureProvider = licenseFeatureProvider;
            _acpMessageBroker = acpMessageBroker;
            _licenseApiService = licenseApiService;
            // Exposed as IObservable so outside code can subscribe but cannot push values.
            Feed = _licenseSubject;
            var resourceLocation = new ResourceLocation("backend", "/v2/licenses");
            // The returned id is kept so Dispose can remove this broker subscription.
            _subscriptionId = _acpMessageBroker.CreateSubscription(resourceLocation, OnReceiveLicensesNotification);
            // The feed's payload is ignored, and null is passed because the handler never reads
            // its notification.
            _mainLicenseFeedSubscription = licenseProvider.MainLicenseFeed.Subscribe(_ => OnReceiveLicensesNotification(null));
        }

        public IObservable<Unit> Feed { get; }

        public bool HasBundleLicense()
        {
            var result = _licenseFeatureProvider.HasFeature(LicenseFeature.IdentityAssistance);
            _logger.Verbose("Bundle license: {HasLicense}", result);
            return result;

        }

        public async Task<bool> HasStandaloneLicenseAsync()
        {
            var result = await HasValidStandaloneLicenseAsync();
            _logger.Verbose("Standalone license: {HasLicense}", result);
            return result;
        }

        public void Dispose()
        {
            _mainLicenseFeedSubscription.Dispose();
            _acpMessageBroker.RemoveSubscription(_subscriptionId);
        }

        private async Task<bool> HasValidStandaloneLicenseAsync()
        {
            var result = await GetLicensesAsync();
            // Any is false on an empty list, so a failed backend request, which yields an empty
            // list, reads as no standalone license.
            return result.Any(r => !r.Attributes.Expired);
        }

        private async Task<List<Dalrotia.Acp.Messages.JsonApi.Resource<License>>> GetLicensesAsync()
        {
            var backendLicense = await _licenseApiService.GetAllAsync("?filter[app]=adwp1");

            // Match turns the API result into a plain list: success gives its Data, while an error
            // is logged with status and message and becomes an empty list rather than an
            // exception.
            return backendLicense.Match(licenses => licenses.Data, e =>
            {
                _logger.Error("Couldn't get Identity Assistant license from backend: {StatusCode} {ErrorMessage}",
                    e.StatusCode, e.Error);
                return new List<Dalrotia.Acp.Messages.JsonApi.Resource<License>>();
            });
        }

        private void OnReceiveLicensesNotification(Notification notification)
        {
            _logger.Debug("License changed notification received");
            _licenseSubject.OnNext(Unit.Default);
        }
    }
}
