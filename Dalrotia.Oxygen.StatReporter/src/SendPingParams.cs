/*
 * The complete ping input that StatReporter builds from PingParams, the configuration and device
 * info. ParamBuilder requires every string here, a non-empty Params and a non-zero
 * ClientTriggerTime.
 */
using System.Collections.Generic;

namespace Dalrotia.Oxygen.StatReporter
{
  public class SendPingParams
  {
    public string ModuleId { get; set; }

    public uint ErrorId { get; set; }

    public uint Hits { get; set; }

    public IReadOnlyList<(string, string)> Params { get; set; }

    public string Platform { get; set; }

    public string OSVersion { get; set; }

    public string MachineId { get; set; }

    public string Language { get; set; }

    public string SKU { get; set; }

    public string Product { get; set; }

    public string Version { get; set; }

    public string PSN { get; set; }

    /// <summary>
    /// Unix time in milliseconds.
    /// </summary>
    public long ClientTriggerTime { get; set; }  
  }
}
