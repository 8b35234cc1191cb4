/*
 * One stored ping: its rendered form string, a GUID id used as the LiteDB key, and how many
 * flushes have failed so far.
 */
using LiteDB;
using Newtonsoft.Json;

namespace Dalrotia.Oxygen.StatReporter
{
  public class StatsPingRecordData
  {
    [BsonId]
    [JsonProperty("pingID")]
    public string PingID { get; set; }

    [JsonProperty("retryCount")]
    public int RetryCount { get; set; }

    [JsonProperty("pingData")]
    public string PingData { get; set; }

    public override string ToString()
    {
      return JsonConvert.SerializeObject(this);
    }
  }
}
