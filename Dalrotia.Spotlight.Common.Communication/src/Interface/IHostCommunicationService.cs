/*
 * Host transport contract: it starts and stops, raises ApiMethodCalling, and sends events
 * addressed by type and event name with DefaultArgs. It is the host counterpart of the client's
 * SendCommand.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;

namespace Dalrotia.Spotlight.Common.Communication.Interface
{
    public interface IHostCommunicationService
    {
        event EventHandler<EventArgs> ApiMethodCalling;
        bool IsStrictEventOrdering { get; set; }
        DefaultResponse Start(HostCommunicationStartArgs args);
        bool Stop();
        [SuppressMessage("ReSharper", "TooWideScope")]
        void SendEvent(Type type, string eventName, DefaultArgs arguments);
    }
}
