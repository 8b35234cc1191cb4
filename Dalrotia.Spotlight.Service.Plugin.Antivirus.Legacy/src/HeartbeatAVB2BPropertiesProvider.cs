/*
 * Adds "Is B2B" and "B2B Product ID" to heartbeat properties, and only when the protection SDK is
 * not installed. The first enumeration of GetProperties looks up product info once, blocking for
 * up to a minute on a thread-pool task. It caches the lock flag and product number, and later
 * enumerations only read that cache.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Telemetry;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Resources.Antivirus;
using Dalrotia.Spotlight.Service.Core.Telemetry;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Legacy
{
  [ExportEx(typeof(IHeartbeatPropertiesProvider))]
  internal class HeartbeatAVB2BPropertiesProvider : IHeartbeatPropertiesProvider
  {
    private readonly ILegacyAvProductInfoProvider _legacyAvProductProvider;
    private readonly ITaskRunner _taskRunner;
    private readonly IEndpointProtectionInfo _endpointProtectionInfo;

    /// <summary>
    /// Flipped from 0 to 1 by the first enumeration, so the lookup runs once even when enumerations
    /// race. It is never reset, so an empty result is not retried.
    /// </summary>
    private int _initialized;

    private bool? _isB2B;
    private int? _avProductId;

    public HeartbeatAVB2BPropertiesProvider(
      ILegacyAvProductInfoProvider legacyAvProductProvider,
      ITaskRunner taskRunner,
      IEndpointProtectionInfo endpointProtectionInfo)
    {
      _legacyAvProductProvider = legacyAvProductProvider;
      _taskRunner = taskRunner;
      _endpointProtectionInfo = endpointProtectionInfo;
    }

    public IEnumerable<KeyValuePair<string, object>> GetProperties()
    {
      if (_endpointProtectionInfo.IsProtectionSdkInstalled)
      {
        yield break;
      }

      // A caller that loses the exchange does not wait and may yield nothing until the first
      // lookup has stored its results.
      if (Interlocked.CompareExchange(ref _initialized, 1, 0) == 0)
      {
        UpdateProperties();
      }

      if (_isB2B == true)
      {
        yield return new KeyValuePair<string, object>("Is B2B", true);
      }

      if (_avProductId != null)
      {
        yield return new KeyValuePair<string, object>("B2B Product ID", _avProductId);
      }
    }

    private void UpdateProperties()
    {
      // The fields are set only when both the outer and inner options hold a value; otherwise they
      // stay null and neither property is yielded.
      _taskRunner.RunOnThreadPoolThread(async () =>
          await _legacyAvProductProvider.GetProductInfoAsync().OrTimeout(TimeSpan.FromMinutes(1)))
        .ConfigureAwait(false)
        .GetAwaiter()
        .GetResult()
        .MatchSome(maybeAvProductInfo =>
        {
          maybeAvProductInfo.MatchSome(info =>
          {
            _isB2B = info.isLocked;
            _avProductId = info.productNumber;
          });
        });
    }
  }
}
