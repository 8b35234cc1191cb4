// Replaces the shared resource classes of the maker's Dalrotia.Acp library (Dalrotia.Acp.Resources.Common): licenses, app events, app statuses.
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Dalrotia.Acp.Common;
using Dalrotia.Acp.Resources.ConnectServices;

namespace Dalrotia.Acp.Resources.Common
{
    /// <summary>The attributes every kind of license has.</summary>
    [DataContract]
    public abstract class LicenseBase
    {
        /// <summary>Not in the attributes; callers copy it from the resource id.</summary>
        [DataMember(Name = "license_id", EmitDefaultValue = false)]
        public string LicenseId { get; set; }

        /// <summary>Not in the attributes; callers copy it from the "app" relationship.</summary>
        [DataMember(Name = "app_id", EmitDefaultValue = false)]
        public string AppId { get; set; }

        [DataMember(Name = "type")]
        public LicenseType Type { get; set; }

        [DataMember(Name = "creation_date")]
        public DateTime? CreationDate { get; set; }

        [DataMember(Name = "expiration_date")]
        public DateTime? ExpirationDate { get; set; }

        [DataMember(Name = "modify_date")]
        public DateTime? ModifyDate { get; set; }

        [DataMember(Name = "subscription")]
        public string Subscription { get; set; }

        [DataMember(Name = "subscription_type")]
        public string SubscriptionType { get; set; }

        [DataMember(Name = "expired")]
        public bool Expired { get; set; }

        [DataMember(Name = "devices_limit")]
        public int DevicesLimit { get; set; }

        [DataMember(Name = "runtime")]
        public int Runtime { get; set; }

        [DataMember(Name = "runtime_unit")]
        public string RuntimeUnit { get; set; }

        [DataMember(Name = "is_beta_otc")]
        public bool IsBetaOtc { get; set; }

        [DataMember(Name = "renewal_link")]
        public string RenewalLink { get; set; }

        [DataMember(Name = "campaign_acronym")]
        public string CampaignAcronym { get; set; }

        /// <summary>The creation date in UTC (a date without a zone counts as UTC); DateTime.MinValue when there is none.</summary>
        public DateTime GetCreationDateAsUtc() => AsUtc(CreationDate);

        /// <summary>The expiration date in UTC (a date without a zone counts as UTC); DateTime.MinValue when there is none.</summary>
        public DateTime GetExpirationDateAsUtc() => AsUtc(ExpirationDate);

        private static DateTime AsUtc(DateTime? date)
        {
            if (!date.HasValue)
            {
                return DateTime.MinValue;
            }

            switch (date.Value.Kind)
            {
                case DateTimeKind.Local:
                    return date.Value.ToUniversalTime();
                case DateTimeKind.Unspecified:
                    return DateTime.SpecifyKind(date.Value, DateTimeKind.Utc);
                default:
                    return date.Value;
            }
        }
    }

    /// <summary>A usage event (AARRR) sent to the backend.</summary>
    [DataContract(Name = "app-events")]
    public class AppEvent
    {
        [DataMember(Name = "event_type")]
        public string EventType { get; set; }

        [DataMember(Name = "name", EmitDefaultValue = false)]
        public string Name { get; set; }

        [DataMember(Name = "service", EmitDefaultValue = false)]
        public string Service { get; set; }

        [DataMember(Name = "parameters", EmitDefaultValue = false)]
        public JsonObjectWrapper Parameters { get; set; }

        [DataMember(Name = "experiments", EmitDefaultValue = false)]
        public List<Experiment> Experiments { get; set; }

        /// <summary>An A/B experiment the user takes part in.</summary>
        [DataContract]
        public class Experiment
        {
            [DataMember(Name = "id")]
            public string Id { get; set; }

            [DataMember(Name = "group")]
            public string Group { get; set; }
        }
    }
}
