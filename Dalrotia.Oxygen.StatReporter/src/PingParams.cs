/*
 * The caller-supplied part of a ping: which module, the error, the hit count and extra pairs;
 * ToString gives its JSON form.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Dalrotia.Oxygen.StatReporter
{
  public class PingParams
  {
    public string ModuleId { get; set; }

    public uint ErrorId { get; set; }

    public uint Hits { get; set; }
    
    public IReadOnlyList<(string, string)> Params { get; set; }

    public override string ToString() => JsonConvert.SerializeObject(this);
  }
}
