/*
 * Supplies a named auto-reset event by opening it when it already exists and creating it
 * otherwise. The default name is in the Windows global namespace, so it is visible across
 * sessions.
 */
using System;
using System.Threading;
using Dalrotia.Spotlight.Common.Utils.Logging;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Vpn.Common
{
    [ExportEx(typeof(IVpnSharedStartEvent))]
    public class VpnSharedStartEvent : IVpnSharedStartEvent
    {
        public VpnSharedStartEvent() 
            : this(DefaultEventName)
        {
        }

        public VpnSharedStartEvent(string eventName)
        {
            _eventName = eventName;
        }

        public EventWaitHandle Create()
        {
            // When opening yields null, a new non-signaled auto-reset event is created under the
            // same name. Each Set on it releases a single waiter.
            return Open(_eventName) ?? new EventWaitHandle(false, EventResetMode.AutoReset, _eventName);
        }

        EventWaitHandle Open(string eventName)
        {
            try
            {
                return EventWaitHandle.OpenExisting(eventName);
            }
            catch (WaitHandleCannotBeOpenedException)
            {
                _logger.Information("Vpn shared start event not created yet.");
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Failed to open shared start event.");
            }

            // Reached when opening failed for any reason. The exception is logged and swallowed,
            // and null makes Create fall back to constructing the event.
            return null;
        }

        private readonly ILogger _logger = LoggerFactory.GetLogger<VpnSharedStartEvent>(Component.Vpn);

        private const string DefaultEventName = @"Global\EDF9B880-F67B-45FD-83F3-7EAD199668B5";
        private readonly string _eventName;
    }
}
