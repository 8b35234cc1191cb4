/*
 * Reads sections of an experiment's JSON payload: flat name/value lists for connect web parameters
 * and product features, and a typed in-product message campaign. Parsing problems never escape
 * these methods. An empty payload is logged as a warning and any exception as an error, and the
 * methods then return an empty list or null.
 */
using System;
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;

namespace Dalrotia.Spotlight.Common.Utils.Experiments
{
    public static class ExperimentExtensions
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(typeof(ExperimentExtensions), Component.Default);

        public static List<(string name, string value)> GetConnectWebParameters(this Experiment experiment)
        {
            return GetProperties(experiment, "connect-web-params");
        }

        public static List<(string name, string value)> GetProductFeatures(this Experiment experiment)
        {
            return GetProperties(experiment, "product-features");
        }

        public static CampaignDto? GetInProductMessageCampaign(this Experiment experiment)
        {
            const string propertyGroup = "in-product-message-campaign";

            try
            {
                if (string.IsNullOrWhiteSpace(experiment.Payload))
                {
                    Logger.Warning("Failed to parse {PropertyGroup}. {PropertyName} is empty.", propertyGroup, nameof(experiment.Payload));
                    return null;
                }

                // A missing section gives null. A section that lacks any required campaign field
                // makes ToObject throw, which is logged below and also ends in null.
                return JObject.Parse(experiment.Payload!)[propertyGroup]?.ToObject<CampaignDto>();
            }
            catch (Exception e)
            {
                Logger.Error(e, "Failed to parse {PropertyGroup}", propertyGroup);
            }

            return null;
        }

        private static List<(string name, string value)> GetProperties(Experiment experiment, string propertyGroupName)
        {
            var properties = new List<(string name, string value)>();
            try
            {
                if (string.IsNullOrWhiteSpace(experiment.Payload))
                {
                    Logger.Warning("Failed to parse {PropertyGroupName}. Payload is empty.", propertyGroupName);
                    return properties;
                }

                var experimentObject = JObject.Parse(experiment.Payload!);
                // Only a JSON object under the section name is read; an array, a scalar or an
                // absent section gives an empty list.
                if (experimentObject[propertyGroupName] is JObject connect)
                {
                    foreach (var jProperty in connect.Properties())
                    {
                        // Example: {"product-features": {"a": true, "b": 3, "c": 1.5}} gives
                        // ("a","true"), ("b","3"), ("c","").
                        properties.Add((jProperty.Name, ConvertToString(jProperty.Value)));
                    }
                }
            }
            catch (Exception e)
            {
                // When parsing fails the list is still empty, because entries are added only after
                // the payload has parsed.
                Logger.Error(e, "Failed to parse {PropertyGroupName}", propertyGroupName);
            }

            return properties;
        }

        private static string ConvertToString(JToken value)
        {
            switch (value.Type)
            {
                case JTokenType.Boolean:
                    // Booleans become lower-case "true" or "false".
                    return value.Value<bool>() ? "true" : "false";
                case JTokenType.String:
                case JTokenType.Integer:
                    return value.ToString();
                // Floats, nulls, dates, nested objects and arrays all become an empty string
                // rather than causing a failure.
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Target type for the campaign section. The five Required.Always fields (trigger, names
        /// and showing window) must be present or deserialization throws, while the schedule type
        /// and impression cap may be absent and stay null.
        /// </summary>
        public class CampaignDto
        {
            [JsonProperty("trigger", Required = Required.Always)]
            public string TriggerName { get; set; }

            [JsonProperty("campaign_name", Required = Required.Always)]
            public string CampaignName { get; set; }

            [JsonProperty("variant_name", Required = Required.Always)]
            public string VariantName { get; set; }

            [JsonProperty("start_showing", Required = Required.Always)]
            public DateTimeOffset StartShowing { get; set; }

            [JsonProperty("stop_showing", Required = Required.Always)]
            public DateTimeOffset StopShowing { get; set; }

            [JsonProperty("schedule_type")]
            public ScheduleType? ScheduleType { get; set; }

            [JsonProperty("max_impressions")]
            public uint? MaxImpressions { get; set; }
        }
    }
}
