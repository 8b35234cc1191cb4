using Newtonsoft.Json;
using System.Collections.Generic;

namespace Dalrotia.Oxygen.Ncp.Bridge.Api.Core
{
    /// <summary>
    /// Applying feature settings is defining what settings/features are available to use, and settings that are dependenant upon those features.
    /// For example if 'Mail Security' feature is disabled (via urlParameters) then the Mail Security settings should not be modifiable
    /// </summary>
    public class ApplyExperimentInput
    {
        /// <summary>
        /// Id of message to be handled
        /// </summary>
        [JsonProperty("messageId")]
        public string MessageId { get; set; }

        /// <summary>
        /// Whether or not the experiment is active
        /// </summary>
        [JsonProperty("enabled", Required = Required.Always)]
        public bool Enabled { get; set; }

        /// <summary>
        /// Name of the experiment
        /// </summary>
        [JsonProperty("name", Required = Required.Always)]
        public string Name { get; set; }

        /// <summary>
        /// The name of the cohort that this experiment is targeting
        /// </summary>
        [JsonProperty("group", Required = Required.Always)]
        public string Group { get; set; }

        /// <summary>
        /// List of Features that will be applied after the experiment will activate
        /// </summary>
        [JsonProperty("features")]
        public List<Feature> Features { get; set; }

        /// <summary>
        /// Parameters to be added to the URL, identified by key value pairs
        /// </summary>
        [JsonProperty("urlParameters")]
        public List<UrlParameter> UrlParameters { get; set; }

        /// <summary>
        /// Collection of settings to be applied after the experiment will activate
        /// </summary>
        [JsonProperty("settings")]
        public List<Setting> Settings { get; set; }

        /// <summary>
        /// Command name looked up case-insensitively by CoreApiHandler, so "ApplyExperiment" also
        /// routes here.
        /// </summary>
        public static readonly string ApiName = "applyExperiment";

        /// <summary>
        /// Available features for a product to use, enabled or disabled
        /// </summary>
        public class Feature
        {
            /// <summary>
            /// Unique name of the feature. If feature is missing in application then this entry will be ignored
            /// </summary>
            [JsonProperty("name", Required = Required.Always)]
            public string Name { get; set; }

            /// <summary>
            /// State of the feature. States can be undefined, default, enabled or disabled
            /// </summary>
            [JsonProperty("state", Required = Required.Always)]
            public FeatureState State { get; set; }
        }

        /// <summary>
        /// Parameters to be added to the URL, identified by key value pairs
        /// </summary>
        public class UrlParameter
        {
            /// <summary>
            /// Url parameter key
            /// </summary>
            [JsonProperty("key", Required = Required.Always)]
            public string Key { get; set; }

            /// <summary>
            /// Url parameter value
            /// </summary>
            [JsonProperty("value", Required = Required.Always)]
            public string Value { get; set; }
        }

        /// <summary>
        /// Modifiable settings provided by seccon TM service
        /// </summary>
        public class Setting
        {
            /// <summary>
            /// Feature Section in which to adjust settings
            /// </summary>
            [JsonProperty("section", Required = Required.Always)]
            public string Section { get; set; }

            /// <summary>
            /// Unique setting key
            /// </summary>
            [JsonProperty("key", Required = Required.Always)]
            public string Key { get; set; }

            /// <summary>
            /// Setting value
            /// </summary>
            [JsonProperty("value", Required = Required.AllowNull)]
            public string Value { get; set; }
        }

        /// <summary>
        /// Without a StringEnumConverter shown here, Json.NET reads a JSON string as a member name,
        /// matching case-insensitively, or reads a number as the ordinal. Reordering members
        /// changes what numeric input means.
        /// </summary>
        public enum FeatureState
        {
            /// <summary>
            /// State isn't defined. Don't change
            /// </summary>
            Undefined,

            /// <summary>
            /// Reset to state in code
            /// </summary>
            Default,

            /// <summary>
            /// Enable State
            /// </summary>
            Enabled,

            /// <summary>
            /// Disable State
            /// </summary>
            Disabled,

            /// <summary>
            /// The service host's name for Undefined
            /// </summary>
            Unknown = Undefined
        }
    }
}
