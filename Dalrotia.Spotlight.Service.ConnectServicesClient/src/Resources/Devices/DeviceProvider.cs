/*
 * Keeps the current device as a single cached resource. It hands the base class the cache key
 * "Cache.Device", the backend location "/v2/my-device" and the collection location "/v2/devices".
 * Start forwards the base Changed event as DeviceChanged. Incoming notifications refresh the
 * cached device only when they describe that same device.
 */
using Dalrotia.Acp;
using Dalrotia.Acp.Messages.JsonApi;
using Dalrotia.Acp.Resources.ConnectServices;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Management;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Acp;
using Dalrotia.Spotlight.Service.Core.Devices;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using DryIocAttributes;
using System;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Resources.Devices
{
    [ExportEx(typeof(IDeviceProvider), IfAlreadyExported.AppendNotKeyed)]
    [ExportEx(typeof(IManagedService), IfAlreadyExported.AppendNotKeyed)]
    public class DeviceProvider : SingleResourceProvider<Device>, IDeviceProvider
    {
        public DeviceProvider(IExtendedAcpMessageBroker acpMessageBroker, IGlobalSettings settings)
            : base("Cache.Device",
                acpMessageBroker,
                settings,
                new ResourceLocation("backend", "/v2/my-device"),
                new ResourceLocation("backend", "/v2/devices"))
        {
        }

        public event EventHandler DeviceChanged;

        public Maybe<Resource<Device>> GetDevice()
        {
            return Resource;
        }

        public override void Start()
        {
            // The handler is attached before base.Start, so a Changed raised during start-up
            // already reaches DeviceChanged subscribers.
            Changed += (sender, args) => DeviceChanged?.Invoke(this, EventArgs.Empty);
            base.Start();
        }

        protected override void HandleResourceNotification(Notification<Device> notification)
        {
            // With a cached device, only a notification whose payload data is non-null and has the
            // same Id replaces it; others are ignored. With nothing cached, the payload is
            // disregarded and the resource is requested again.
            Resource.Match(
                existingResource =>
                {
                    var notifiedResource = notification.Payload?.Data;
                    if (notifiedResource != null && notifiedResource.Id == existingResource.Id)
                    {
                        UpdateResource(notifiedResource);
                    }
                }, RequestResource);
        }
    }
}
