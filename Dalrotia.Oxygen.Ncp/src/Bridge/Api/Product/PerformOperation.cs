/*
 * Request shape for performOperation: an operation name and its parameters. Each parameter is a
 * name, a string value and a data-type label, the same triple LaunchUIParam uses, though the two
 * types are separate.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Dalrotia.Oxygen.Ncp.Bridge.Api.Product
{
    public class PerformOperationInput
    {
        public static readonly string ApiName = "performOperation";

        [JsonProperty("opName")]
        public string OpName { get; set; }

        [JsonProperty("paramList")]
        public List<PerformOperationParameter> ParamList { get; set; }
    }

    public class PerformOperationParameter
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("value")]
        public string Value { get; set; }

        [JsonProperty("dataType")]
        public string DataType { get; set; }
    }
}
