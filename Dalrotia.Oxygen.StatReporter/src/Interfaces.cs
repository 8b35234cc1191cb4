/*
 * Contracts that tie the reporter together: device facts and a builder feed the form string, the
 * reporter sends it, and failed strings go through a record store owned by a disposable storage
 * object.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Serilog;

namespace Dalrotia.Oxygen.StatReporter
{
  public interface IDeviceInfo
  {
    string GetOSVersion();

    string GetTraditionalLcid();

    string GetPlatform();
  }

  public interface IParamBuilder
  {
    string BuildDataString(SendPingParams pingParams);
  }

  public interface IStatsPingRecord
  {
    StatsPingRecordData GetRecord(ILogger logger, string pingID);

    List<StatsPingRecordData> GetRecords(ILogger logger);

    void SaveRecord(ILogger logger, StatsPingRecordData statsPingData);

    bool DeleteRecord(ILogger logger, string pingID);
  }

  public interface IStatsReporter
  {
    /// <summary>
    /// saveOnFailure decides whether a ping that could not be sent is kept for a later flush.
    /// </summary>
    Task<bool> PingAsync(PingParams pingParams, bool saveOnFailure);

    Task<bool> FlushRetryCache();
  }

  public interface IStatsReporterStorage : IDisposable
  {
    IStatsPingRecord StatsPingRecord { get; }
  }
}
