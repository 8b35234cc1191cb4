/*
 * Holds used traffic and its limit in bytes, and converts both to whole megabytes for display.
 */
namespace Dalrotia.Spotlight.UI.Plugin.Vpn.Models
{
  using System;
  using Dalrotia.Spotlight.Plugin.Vpn.Interface.Arguments;

  internal class VpnTraffic
  {
    private const int Megabyte = 1048576; // 1024 X 1024
    /// <summary>
    /// This is 500 MiB, or 524,288,000 bytes, and Default() uses it as the limit with zero used.
    /// </summary>
    private const ulong DefaultTrafficLimit = 500 * Megabyte;
    private readonly ulong _used;
    private readonly ulong _limit;
    public VpnTraffic(TrafficData data)
        : this(data.UsedTraffic, data.TrafficLimit)
    {
    }

    public VpnTraffic(ulong used, ulong limit)
    {
      _used = used;
      _limit = limit;
    }

    public static VpnTraffic Default()
    {
      return new VpnTraffic(0ul, DefaultTrafficLimit);
    }

    /// <summary>
    /// Used is capped at the limit before the integer division. For example, 600 MiB used against a
    /// 500 MiB limit reports 500.
    /// </summary>
    public ulong UsedMegabytes => Math.Min(_used, _limit) / Megabyte;

    public ulong LimitMegabytes => _limit / Megabyte;

    /// <summary>
    /// A zero limit never counts as reached.
    /// </summary>
    public bool IsLimitReached => _limit > 0 && _used >= _limit;
  }
}
