/*
 * Serialized by FindMessageList; its mcRecordList property name matches the ResponseKey set there.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Dalrotia.Oxygen.Ncp.Db;

namespace Dalrotia.Oxygen.Ncp.Bridge.Api.Core
{
    public class FindMessageListOutput
    {
        [JsonProperty("mcRecordList")]
        public List<MCRecordData> MCRecordList { get; set; }
    }
}
