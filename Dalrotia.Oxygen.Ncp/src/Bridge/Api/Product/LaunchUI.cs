/*
 * Request shapes for the launchUI call: the screen to open, named by one of the Ui constants, and
 * a list of name, value and data-type triples passed with it.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Dalrotia.Oxygen.Ncp.Bridge.Api.Product
{
    public class LaunchUIInput
    {
        public static readonly string ApiName = "launchUI";
        public const string UiMain = "MainUi";
        public const string UiSubscription = "Subscription";
        public const string UiRegister = "Register";
        public const string UiSmartScan = "SmartScan";

        [JsonProperty("uiName")]
        public string UIName { get; set; }

        [JsonProperty("paramList")]
        public List<LaunchUIParam> ParamList { get; set; }
    }

    /// <summary>
    /// Each value travels as a string, with DataType naming how it is meant to be read.
    /// </summary>
    public class LaunchUIParam
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("value")]
        public string Value { get; set; }

        [JsonProperty("dataType")]
        public string DataType { get; set; }
    }
}
