/*
 * Contract for reading message records, setting a message's state, and notifying subscribers of
 * message updates.
 */
using System;
using System.Collections.Generic;
using Dalrotia.Functional;
using Dalrotia.Oxygen.Ncp.Commands;
using Dalrotia.Oxygen.Ncp.Db;
using Dalrotia.Spotlight.UI.Common.Ncp.Data;

namespace Dalrotia.Spotlight.UI.Plugin.Ncp.Services
{
    public interface INcpService
    {
        event EventHandler<MessageUpdatedEventArgs> MessageUpdated;

        IEnumerable<MCRecordData> FetchRecords();

        /// <summary>
        /// Takes the id as a string, whereas UpdateMessageState takes a MessageId.
        /// </summary>
        Maybe<MCRecordData> FetchRecord(string messageId);

        bool UpdateMessageState(MessageId id, string state);
    }
}
