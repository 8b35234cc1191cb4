// Replaces AppStatus (Dalrotia.Acp.Resources.Common), AvAppStatus and its section models (Dalrotia.Acp.Resources.Antivirus) of the maker's Dalrotia.Acp library.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrotia.Acp.Resources.Common
{
    /// <summary>One section of an app's status, for example {"section":"app_state","value":{"status":"ok"}}.</summary>
    [DataContract(Name = "app-statuses")]
    public class AppStatus
    {
        [DataMember(Name = "section")]
        public string Section { get; set; }

        /// <summary>The "value" object as it came; null when there is none.</summary>
        [DataMember(Name = "value", EmitDefaultValue = false)]
        public JObject RawValue { get; set; }

        /// <summary>
        /// The members of the value as text. Reading gives a new dictionary each time (empty when there is no
        /// value), so a change is kept only by setting Value again.
        /// </summary>
        [JsonIgnore]
        public Dictionary<string, string> Value
        {
            get => RawValue?.Properties().ToDictionary(
                       p => p.Name,
                       p => p.Value.Type == JTokenType.Null ? null : p.Value.Type == JTokenType.String || p.Value.Type == JTokenType.Date
                           ? p.Value.ToObject<string>()
                           : p.Value.ToString(Formatting.None))
                   ?? new Dictionary<string, string>();
            set => RawValue = value == null ? null : JObject.FromObject(value);
        }
    }
}

namespace Dalrotia.Acp.Resources.Antivirus
{
    /// <summary>
    /// One section of the antivirus status. SectionValue reads the value as the model of its section:
    /// "modules" gives a ModulesModel, "app_state" an AppStateModel, "about" an AboutModel; other sections give null.
    /// </summary>
    [DataContract(Name = "app-statuses")]
    public class AvAppStatus
    {
        [DataMember(Name = "section")]
        public string Section { get; set; }

        [DataMember(Name = "value", EmitDefaultValue = false)]
        public JObject RawValue { get; set; }

        [JsonIgnore]
        public object SectionValue
        {
            get
            {
                if (RawValue == null)
                {
                    return null;
                }

                switch (Section)
                {
                    case ModulesModel.SectionName:
                        return RawValue.ToObject<ModulesModel>();
                    case AppStateModel.SectionName:
                        return RawValue.ToObject<AppStateModel>();
                    case AboutModel.SectionName:
                        return RawValue.ToObject<AboutModel>();
                    default:
                        return null;
                }
            }
        }
    }

    /// <summary>The state of each protection module ("enabled", "disabled", "snoozed", ...).</summary>
    [DataContract]
    public class ModulesModel
    {
        public const string SectionName = "modules";

        [DataMember(Name = "guard")]
        public string Guard { get; set; }

        [DataMember(Name = "mailguard")]
        public string MailGuard { get; set; }

        [DataMember(Name = "webguard")]
        public string WebGuard { get; set; }

        [DataMember(Name = "extended_ransomware_protection")]
        public string ExtendedRansomwareProtection { get; set; }
    }

    /// <summary>The overall state of the antivirus.</summary>
    [DataContract]
    public class AppStateModel
    {
        public const string SectionName = "app_state";

        [DataMember(Name = "action_id")]
        public int ActionId { get; set; }

        [DataMember(Name = "status")]
        public string Status { get; set; }
    }

    /// <summary>Version and product information of the antivirus.</summary>
    [DataContract]
    public class AboutModel
    {
        public const string SectionName = "about";

        [DataMember(Name = "last_update")]
        public DateTime? LastUpdate { get; set; }

        /// <summary>The number of the installed antivirus product; null when the antivirus names none.</summary>
        [DataMember(Name = "product_number")]
        public int? ProductNumber { get; set; }

        /// <summary>Whether the product is locked to its owner's settings; null when the antivirus does not say.</summary>
        [DataMember(Name = "is_locked")]
        public bool? IsLocked { get; set; }
    }
}

namespace Dalrotia.Acp.Resources
{
    /// <summary>The requested state of a service ("enabled", "snoozed").</summary>
    [DataContract(Name = "service-state")]
    public class ServiceState
    {
        [DataMember(Name = "state")]
        public string State { get; set; }
    }
}
