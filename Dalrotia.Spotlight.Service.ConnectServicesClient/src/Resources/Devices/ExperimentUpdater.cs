/*
 * Keeps experiment data in sync with backend device notifications. Start subscribes to backend
 * /v2/devices and stores the subscription id. Each notification that concerns this machine's
 * device id passes the device's "Others" attributes to IExperimentSynchronizer. Stop removes the
 * subscription.
 */
using Dalrotia.Acp;
using Dalrotia.Acp.Messages.JsonApi;
using Dalrotia.Acp.Resources.ConnectServices;
using Dalrotia.Spotlight.Common.Interface.Experiments;
using Dalrotia.Spotlight.Common.Interface.Management;
using Dalrotia.Spotlight.Service.Core.Devices.Common;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Resources.Devices
{
    [ExportEx(typeof(IManagedService))]
    internal class ExperimentUpdater : IStartStoppable
    {
        private readonly IAcpMessageBroker _messageBroker;
        private readonly IDeviceInformation _deviceInformation;
        private readonly IExperimentSynchronizer _experimentSynchronizer;
        /// <summary>
        /// Stays null until Start runs, which lets Stop tell whether there is anything to remove.
        /// </summary>
        private string _devicesSubscriptionId;

        public ExperimentUpdater(IAcpMessageBroker messageBroker, IDeviceInformation deviceInformation, IExperimentSynchronizer experimentSynchronizer)
        {
            _messageBroker = messageBroker;
            _deviceInformation = deviceInformation;
            _experimentSynchronizer = experimentSynchronizer;
        }

        public void Start()
        {
            _devicesSubscriptionId = _messageBroker.CreateSubscription<Device>(
                new ResourceLocation
                {
                    Host = "backend",
                    Path = "/v2/devices"
                },
                OnDeviceNotification);
        }

        public void Stop()
        {
            // Calling Stop before Start does nothing.
            if (_devicesSubscriptionId == null)
            {
                return;
            }

            _messageBroker.RemoveSubscription(_devicesSubscriptionId);
        }

        private void OnDeviceNotification(Notification<Device> notification)
        {
            // Notifications about other devices are ignored. A missing payload, data, or
            // attributes gives a null HardwareId, which does not match a non-null local device id.
            if (notification.Payload?.Data?.Attributes?.HardwareId != _deviceInformation.DeviceId)
            {
                return;
            }

            // Others is passed on as it arrives and may be null.
            _experimentSynchronizer.UpdateExperimentData(notification.Payload?.Data?.Attributes?.Others);
        }
    }
}
