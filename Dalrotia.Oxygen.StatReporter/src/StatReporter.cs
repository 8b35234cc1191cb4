/*
 * Sends telemetry pings and keeps failed ones for later. PingAsync checks the configuration and
 * the input, merges them with device info into SendPingParams, has the param builder render the
 * form string and posts it. On failure it may store that exact string through the storage's record
 * store. FlushRetryCache later replays the stored strings through the same send path, deleting
 * each record or counting it up. Sending tries each configured server in turn and stops at the
 * first that accepts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Dalrotia.Common.Guards;
using Dalrotia.Oxygen.Common;
using DryIocAttributes;


namespace Dalrotia.Oxygen.StatReporter
{
  [ExportEx(typeof(IStatsReporter), IfAlreadyExported = IfAlreadyExported.AppendNotKeyed)]
  public class StatReporter : IStatsReporter
  {
    public const string CONTENTTYPE = "application/x-www-form-urlencoded";
    public const string CLIENTTRIGGERTIMEEXCEPTION = "Ping is missing client trigger time.";

    private readonly IOxygenConfiguration _config;
    private readonly IParamBuilder _paramBuilder;
    private readonly IDeviceInfo _deviceInfo;
    private readonly IOxygenHttpClient _httpClient;
    private readonly IStatsReporterStorage _statsDataStore;

    public StatReporter(
      IOxygenConfiguration config,
      IDeviceInfo deviceInfo,
      IOxygenHttpClient httpClient,
      IParamBuilder paramBuilder,
      IStatsReporterStorage statsDataStore)
    {
      _config = config;
      _deviceInfo = deviceInfo;
      _httpClient = httpClient;
      _paramBuilder = paramBuilder;
      _statsDataStore = statsDataStore;
    }

    /// <summary>
    /// Returns only whether the post succeeded, so a ping that was stored for retry still yields
    /// false. Validation failures throw before anything is sent.
    /// </summary>
    public async Task<bool> PingAsync(PingParams pingParams, bool saveOnFailure)
    {
      ValidateConfig();
      Guard.NotNull(pingParams, nameof(pingParams));
      Guard.NotNullOrEmpty(pingParams.ModuleId, "ModuleId");
      Guard.NotNullOrEmpty((ICollection<(string, string)>)pingParams.Params, nameof(pingParams.Params));

      GetDeviceInfo(out var platform, out var osVersion, out var language);
      // ClientTriggerTime is fixed here and kept inside the stored string, while cst is added on
      // each send. A retried ping therefore reports both when it happened and when it was finally
      // sent.
      var sendPingParams = new SendPingParams
      {
        Product = _config.ProductName,
        Version = _config.Version,
        MachineId = _config.EndpointId,
        SKU = _config.SKU,
        PSN = _config.PSN,
        ModuleId = pingParams.ModuleId,
        ErrorId = pingParams.ErrorId,
        Hits = pingParams.Hits,
        Params = pingParams.Params,
        // create client fields
        Platform = platform,
        OSVersion = osVersion,
        Language = language,
        ClientTriggerTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()
      };

      var pingDataParams = _paramBuilder.BuildDataString(sendPingParams);

      /* send ping */
      var success = await SendPingAsync(pingDataParams, _config.TelemetryServers);
      if (!success)
      {
        _config.Logger?.Error("ping failed, caching for retry later");

        if (saveOnFailure)
        {
          CreatePingRetryRecord(pingDataParams);
        }
      }
      return success;
    }

    /// <summary>
    /// Walks every stored ping once. With MaxTelemetryRetryCount 3, a record saved at 0 fails in
    /// flushes that raise it to 1, 2 and 3, and is deleted on the fourth failed flush. An error on
    /// one record is logged and the loop moves on; the method returns true whenever it reaches the
    /// end.
    /// </summary>
    public async Task<bool> FlushRetryCache()
    {
      var statsRecord = _statsDataStore.StatsPingRecord;
      var pings = statsRecord.GetRecords(_config.Logger);
      foreach (var ping in pings)
      {
        try
        {
          var success = await SendPingAsync(ping.PingData, _config.TelemetryServers);
          if (success)
          {
            _config.Logger.Verbose($"{nameof(StatReporter)}.{nameof(PingAsync)} succeeded.");
            statsRecord.DeleteRecord(_config.Logger, ping.PingID);
            continue;
          }

          if (ping.RetryCount < _config.MaxTelemetryRetryCount) // retry again later.
          {
            ping.RetryCount += 1;
            _config.Logger.Warning($"{nameof(StatReporter)}.{nameof(PingAsync)} failed. Retry count: {{RetryCount}}.", ping.RetryCount);

            // Upsert by PingID replaces the stored record, so the new count persists.
            statsRecord.SaveRecord(_config.Logger, ping); // update
            continue;
          }

          // discard
          _config.Logger.Error($"Too many {nameof(StatReporter)}.{nameof(PingAsync)} failures.  RetryCount: {{RetryCount}}. Removing record and moving on", ping.RetryCount);
          statsRecord.DeleteRecord(_config.Logger, ping.PingID);
        }
        catch (Exception e)
        {
          _config.Logger.Error(e, "resend ping telemetry exception handler");
        }
      }
      return true;
    }

    /// <summary>
    /// A fresh GUID id means Upsert inserts a new record rather than replacing one.
    /// </summary>
    internal void CreatePingRetryRecord(string pingDataParams)
    {
      var ping = _statsDataStore.StatsPingRecord;
      var guid = Guid.NewGuid().ToString();

      var pingInfo = new StatsPingRecordData
      {
        PingID = guid,
        RetryCount = 0,
        PingData = pingDataParams
      };
      ping.SaveRecord(_config.Logger, pingInfo);
    }

    internal void GetDeviceInfo(out string platform, out string osVer, out string language)
    {
      platform = _deviceInfo.GetPlatform();
      osVer = _deviceInfo.GetOSVersion();
      language = _deviceInfo.GetTraditionalLcid();
    }

    /// <summary>
    /// The cst suffix goes on a local copy, so the stored retry string never builds up cst values.
    /// The same content is posted to each server in order, and the first 2xx response returns true.
    /// A non-success code makes EnsureSuccessStatusCode throw HttpRequestException, which moves on
    /// to the next server; other exceptions escape to the caller.
    /// </summary>
    internal async Task<bool> SendPingAsync(string pingDataString, IReadOnlyList<Uri> telemetryServers)
    {
      _httpClient.ConnectionClose = true; // This is important to force close, otherwise the app runs out of http connections

      /* Append clientSendTime info at the last moment, for telemetry-retry case */
      pingDataString += $"&cst={DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()}";
      var pingContent = new StringContent(pingDataString, Encoding.UTF8, CONTENTTYPE);

      // Send ping to each telemetry server.
      // Success requires ping be sent to at least ONE of the servers.
      foreach (var server in telemetryServers)
      {
        try
        {
          var response = await _httpClient.PostAsync(server, pingContent);
          response.EnsureSuccessStatusCode();
          return true;
        }
        catch (HttpRequestException e)
        {
          _config.Logger?.Warning(e, "Failed to send telemetry to specified server.");
        }
      }

      _config.Logger?.Error("Failed to send telemetry to server.");
      return false;
    }

    /// <summary>
    /// The checks run in this order and throw ArgumentException for the first missing value, so
    /// only one gap is reported per call.
    /// </summary>
    private void ValidateConfig()
    {
      if (string.IsNullOrEmpty(_config.ProductName))
      {
        throw new ArgumentException("Configuration is missing product name.");
      }

      if (string.IsNullOrEmpty(_config.Version))
      {
        throw new ArgumentException("Configuration is missing version.");
      }

      if (string.IsNullOrEmpty(_config.EndpointId))
      {
        throw new ArgumentException("Configuration is missing endpoint id.");
      }

      if (string.IsNullOrEmpty(_config.SKU))
      {
        throw new ArgumentException("Configuration is missing SKU.");
      }

      if (string.IsNullOrEmpty(_config.PSN))
      {
        throw new ArgumentException("Configuration is missing PSN.");
      }

      // Both null and an empty list are rejected, so SendPingAsync always has at least one server
      // to try.
      if (_config.TelemetryServers == null || !_config.TelemetryServers.Any())
      {
        throw new ArgumentException("Configuration is missing telemetry servers.");
      }
    }
  }
}
