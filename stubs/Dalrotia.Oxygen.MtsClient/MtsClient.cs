// Replaces Dalrotia.Oxygen.MtsClient's client of the message targeting service (MTS), which serves in-product marketing messages. That service is not rebuilt: this plain stand-in has no message for any endpoint and takes the message states it is told.
using System;
using System.Threading.Tasks;
using Dalrotia.Oxygen.MtsClient.Model;
using DryIocAttributes;

namespace Dalrotia.Oxygen.MtsClient
{
    public interface IMtsClient
    {
        /// <summary>The messages for the endpoint that changed since the given time.</summary>
        Task<MtsResponse> GetMessagesAsync(string entityId, DateTimeOffset? since);

        /// <summary>Tells the service the new state of a message (read, deleted ...).</summary>
        Task UpdateStateAsync(string messageId, string entityId, string state, bool spocBump);
    }

    [ExportEx(typeof(IMtsClient))]
    public class MtsClient : IMtsClient
    {
        public Task<MtsResponse> GetMessagesAsync(string entityId, DateTimeOffset? since)
        {
            return Task.FromResult(new MtsResponse
            {
                ResponseCode = MtsResponseCode.NoNewMessage,
                TimeStamp = DateTimeOffset.UtcNow,
                MessageList = new MessageList()
            });
        }

        public Task UpdateStateAsync(string messageId, string entityId, string state, bool spocBump)
        {
            return Task.CompletedTask;
        }
    }
}
