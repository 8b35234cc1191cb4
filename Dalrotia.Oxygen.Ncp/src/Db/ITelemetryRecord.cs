/*
 * Stores telemetry messages keyed by message id, lists every stored id and removes entries one at
 * a time.
 */
using System.Collections.Generic;
using Dalrotia.Oxygen.Ncp.Rest.Models;

namespace Dalrotia.Oxygen.Ncp.Db
{
    public interface ITelemetryRecord
    {
        bool Exists(string messageId);

        void Save(TelemetryMessage telemetryMessage);

        TelemetryMessage Get(string messageId);

        List<string> GetAllIds();

        void Remove(string messageId);
    }
}
