/*
 * Describes the file and process involved in a rule event, as read from JSON by Newtonsoft.Json
 * through the keys in the JsonProperty attributes.
 */
using Newtonsoft.Json;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk.DTO.RuleDetails
{
    public class FileData
    {
        [JsonProperty("app_name")] public string AppName { get; set; }

        [JsonProperty("app_product_name")] public string AppProductName { get; set; }

        [JsonProperty("app_company")] public string AppCompany { get; set; }

        /// <summary>
        /// AppVersion is read from the key exactly as written here, app_vsersion; the binding
        /// follows this string, not the property name.
        /// </summary>
        [JsonProperty("app_vsersion")] public string AppVersion { get; set; }

        [JsonProperty("app_product_ver")] public string AppProductVersion { get; set; }

        [JsonProperty("app_copyright")] public string AppCopyright { get; set; }

        [JsonProperty("app_comments")] public string AppComments { get; set; }

        [JsonProperty("app_path")] public string AppPath { get; set; }

        /// <summary>
        /// LastModified stays a raw string, and no date parsing is done here.
        /// </summary>
        [JsonProperty("lastmodified")] public string LastModified { get; set; }

        [JsonProperty("pid")] public int Pid { get; set; }

        [JsonProperty("app_cmd_line")] public string AppCmdLine { get; set; }

        [JsonProperty("process_parent_pid")] public int ProcessParentPid { get; set; }

        [JsonProperty("process_parent_path")] public string ProcessParentPath { get; set; }

        [JsonProperty("sha256")] public string Sha256 { get; set; }

        [JsonProperty("app_size")] public long AppSize { get; set; }
    }
}
