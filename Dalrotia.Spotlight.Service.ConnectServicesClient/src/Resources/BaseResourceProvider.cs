/*
 * Base for providers that hold one resource or list in memory, mirror it into the ConnectServices
 * settings cache, and refresh it over the message broker. Start subscribes once, both to change
 * notifications on the broker's own /resources location and to the provider's notification
 * location. It then loads the cached copy and issues a GET to the data location. Data passed to
 * OnResourceReceived updates the in-memory value, raises Changed when the JSON form differs, and
 * is written to the cache. A POST notification naming the data location triggers a new GET, while
 * subclasses perform the request and handle their own notifications.
 */
using System;
using Dalrotia.Acp;
using Dalrotia.Acp.Messages;
using Dalrotia.Acp.Messages.JsonApi;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Management;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Acp;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Resources
{
    public abstract class BaseResourceProvider<T, TResourceOrListResource> : IStartable, IManagedService
        where TResourceOrListResource : class
    {
        private readonly string _cacheDataKey;
        private readonly IGlobalSettings _settings;
        private readonly ResourceLocation _dataResourceLocation;
        private readonly ResourceLocation _notificationResourceLocation;
        /// <summary>
        /// Prevents repeated Start calls from registering duplicate handlers on the broker.
        /// Initialize still runs on every Start, so each call reloads the cache and requests again.
        /// </summary>
        private bool _isSubscribed;

        protected IExtendedAcpMessageBroker AcpMessageBroker { get; }
        protected Maybe<TResourceOrListResource> Resource { get; private set; }
        protected event EventHandler Changed;

        protected BaseResourceProvider(string cacheDataKey, IExtendedAcpMessageBroker acpMessageBroker, IGlobalSettings settings, ResourceLocation dataResourceLocation, ResourceLocation notificationResourceLocation)
        {
            AcpMessageBroker = acpMessageBroker;
            _cacheDataKey = cacheDataKey;
            _settings = settings;
            _dataResourceLocation = dataResourceLocation;
            _notificationResourceLocation = notificationResourceLocation;
        }

        public virtual void Start()
        {
            if (!_isSubscribed)
            {
                Subscribe();
                _isSubscribed = true;
            }

            Initialize();
        }

        protected abstract void HandleResourceNotification(Notification<T> notification);

        protected void RequestResource()
        {
            var request = Request.Create("GET", _dataResourceLocation.Host, _dataResourceLocation.Path);
            RequestResourceImpl(request);
        }

        protected abstract void RequestResourceImpl(Request request);

        protected void UpdateResource(TResourceOrListResource resource)
        {
            // Values are compared by their JSON form, so a new but structurally equal object
            // raises no Changed event. The stored reference is replaced either way.
            var wasResourceChanged = !JsonBasedComparer.Equals(resource, Resource.ValueOrDefault());
            Resource = resource;
            if (wasResourceChanged)
            {
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }

        protected void OnResourceReceived(TResourceOrListResource resource)
        {
            // The in-memory update and any Changed handlers run before the settings write.
            UpdateResource(resource);
            CacheResource(resource);
        }

        private void OnReceiveResourceChangeNotification(Notification<ResourceLocation> notification)
        {
            if (notification.Verb == "POST")
            {
                // A missing payload, data or attributes counts as no match, so no request is made.
                if (notification.Payload?.Data?.Attributes?.CheckMatch(_dataResourceLocation) ?? false)
                {
                    RequestResource();
                }
            }
        }

        private void CacheResource(TResourceOrListResource resource)
        {
            _settings.Write(SettingsSections.ConnectServices, _cacheDataKey, resource);
        }

        private void Initialize()
        {
            // The cached copy is loaded first so consumers have a value before the fresh GET below
            // is answered.
            UpdateResource(_settings.Read<TResourceOrListResource>(SettingsSections.ConnectServices, _cacheDataKey).ValueOrDefault());
            RequestResource();
        }

        private void Subscribe()
        {
            AcpMessageBroker.CreateSubscription<ResourceLocation>(new ResourceLocation(AcpMessageBroker.HostName, "/resources"), OnReceiveResourceChangeNotification);
            AcpMessageBroker.CreateSubscription<T>(_notificationResourceLocation, HandleResourceNotification);
        }
    }
}
