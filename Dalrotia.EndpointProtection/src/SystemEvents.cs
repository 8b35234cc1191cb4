using System;
using MessageRpc.Net;

namespace Dalrotia.EndpointProtection
{
    /// <summary>
    /// USB and process notifications of the endpoint protection service.
    /// Each member is one call to the service, sent through the messenger (an EppClient, or a
    /// MessageRecorder for elevated calls).
    /// </summary>
    public class SystemEvents : Proxy<ISystemEvents>, ISystemEvents
    {
        public SystemEvents(IMessenger messenger) : base(messenger)
        {
        }

        public bool UsbNotifierActive { get => Get<bool>(nameof(UsbNotifierActive)); set => Set(nameof(UsbNotifierActive), value); }
        public bool ProcessStartNotifierActive { get => Get<bool>(nameof(ProcessStartNotifierActive)); set => Set(nameof(ProcessStartNotifierActive), value); }
        public bool ProcessExitNotifierActive { get => Get<bool>(nameof(ProcessExitNotifierActive)); set => Set(nameof(ProcessExitNotifierActive), value); }
        public event EventHandler<UsbDeviceItem> DeviceArrival { add => Subscribe(nameof(DeviceArrival), value); remove => Unsubscribe(nameof(DeviceArrival), value); }
        public event EventHandler<ProcessInfoOnStart> ProcessStart { add => Subscribe(nameof(ProcessStart), value); remove => Unsubscribe(nameof(ProcessStart), value); }
        public event EventHandler<ProcessInfoOnExit> ProcessExit { add => Subscribe(nameof(ProcessExit), value); remove => Unsubscribe(nameof(ProcessExit), value); }
    }
}
