/*
 * Persists message-campaign records keyed by message id, together with their extensions,
 * experiment and timestamps, and exposes a MessageSaved event.
 */
using System;
using System.Collections.Generic;

namespace Dalrotia.Oxygen.Ncp.Db
{
    public interface IMCRecord
    {
        event EventHandler<MessageSavedEventArgs> MessageSaved;

        bool Exists(string messageId);
        MCRecordData GetMCRecord(string messageId);

        /// <summary>
        /// Search criteria arrive as string keys with untyped values.
        /// </summary>
        List<MCRecordData> FindMCRecordList(IDictionary<string, object> searchCollection);

        void SaveMCRecord(MCRecordData mcRecord);

        bool DeleteMCRecord(string messageId);

        MCRecordExtension GetMCRecordExtension(string messageId);

        void SaveMCRecordExtension(MCRecordExtension extension);

        void SaveExperiment(string messageId, string experiment);

        /// <summary>
        /// Both timestamps are passed as strings, not parsed dates.
        /// </summary>
        void SaveTimestamps(string messageId, string cpeTimestamp, string executeTimestamp);
    }
}
