/*
 * Sends the scan queue requests to the service host named by HostServiceType, using the base class
 * SendCommand typed to the response each call expects. It also declares the QueueChanged and
 * RunningScanProgress events that the queue model and scan states use.
 */
using System;
using Dalrotia.Spotlight.Common.Communication.Client;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scan.Communication;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ScanQueue.Models
{
    [ExportEx(typeof(IScanQueueServiceClient))]
    internal sealed class ScanQueueServiceClient : ClientBaseService, IScanQueueServiceClient
    {
        public ScanQueueServiceClient(IClientCommunicationService communication) : base(communication)
        {
        }

        /// <summary>
        /// Selects the host contract that every SendCommand in this class goes to.
        /// </summary>
        protected override Type HostServiceType => typeof(IScanQueueServiceHost);

        public event EventHandler<DefaultArgs> QueueChanged;
        public event EventHandler<RunningScanProgressChangedEventArgs> RunningScanProgress;

        public DefaultResponse ChangeScan(ScanQueueItemActionArgs args)
        {
            return SendCommand<DefaultResponse>(args);
        }

        public GetQueueResponse GetQueue()
        {
            // Fetching the whole queue needs no request body.
            return SendCommand<GetQueueResponse>();
        }

        public GetQueueItemResponse GetQueueItem(GetQueueItemRequest request)
        {
            return SendCommand<GetQueueItemResponse>(request);
        }
    }
}
