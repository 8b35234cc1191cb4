/*
 * Holds the host communication service given at construction and forwards events through it,
 * addressed to the client-side type each subclass names in ClientServiceType. SendEventWithArgs
 * wraps plain EventArgs in an ArgsMessage, while SendEvent passes DefaultArgs as they are. If the
 * communication service is null, both calls send nothing.
 */
using System;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Utils;
using Serilog;

namespace Dalrotia.Spotlight.Common.Communication.Host
{
    public abstract class HostBaseService
    {
        protected abstract Type ClientServiceType { get; }

        protected HostBaseService(IHostCommunicationService communicationService)
        {
            HostCommunicationService = communicationService;
        }

        public IHostCommunicationService HostCommunicationService { get; }

        protected void SendEventWithArgs<T>(string eventName, T arguments) where T : EventArgs
        {
            HostCommunicationService?.SendEvent(ClientServiceType, eventName, new ArgsMessage<T>(arguments));
        }

        protected void SendEvent(string eventName, DefaultArgs arguments)
        {
            HostCommunicationService?.SendEvent(ClientServiceType, eventName, arguments);
        }
    }
}
