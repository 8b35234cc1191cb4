// Replaces the client-side resource classes of the maker's Dalrotia.Acp library (Dalrotia.Acp.Resources.ConnectClient): license information, profile, app instance, user, tray icon status.
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Dalrotia.Acp.Resources.Common;
using Dalrotia.Acp.Resources.ConnectServices;

namespace Dalrotia.Acp.Resources.ConnectClient
{
    /// <summary>The app a license belongs to, as the client shows it.</summary>
    [DataContract]
    public class AppInformation
    {
        [DataMember(Name = "id")]
        public string Id { get; set; }

        [DataMember(Name = "app_type")]
        public AppType AppType { get; set; }

        [DataMember(Name = "prototype")]
        public string Prototype { get; set; }

        [DataMember(Name = "display_text")]
        public string DisplayText { get; set; }

        [DataMember(Name = "license_type")]
        public string LicenseType { get; set; }

        [DataMember(Name = "upgradeable")]
        public bool Upgradeable { get; set; }

        [DataMember(Name = "upgrade_text")]
        public string UpgradeText { get; set; }
    }

    /// <summary>A license together with its app, as the client keeps and shows it.</summary>
    [Serializable]
    [DataContract(Name = "licenses")]
    public class LicenseInformation : LicenseBase
    {
        [DataMember(Name = "app")]
        public AppInformation App { get; set; }

        /// <summary>Identifies licenses that come from no backend record (for example a fallback license).</summary>
        [DataMember(Name = "key", EmitDefaultValue = false)]
        public string Key { get; set; }

        [DataMember(Name = "is_subscription_enabled")]
        public bool IsSubscriptionEnabled { get; set; }

        /// <summary>True for a license that stands for a backend record: it has an id and a known type.</summary>
        public bool IsValid => !string.IsNullOrEmpty(LicenseId) && Type != ConnectServices.LicenseType.Unknown && Type != ConnectServices.LicenseType.None;
    }

    /// <summary>The signed-in user's profile.</summary>
    [DataContract(Name = "users")]
    public class ProfileInfoData
    {
        [DataMember(Name = "email", EmitDefaultValue = false)]
        public string MailAddress { get; set; }

        [DataMember(Name = "first_name", EmitDefaultValue = false)]
        public string FirstName { get; set; }

        [DataMember(Name = "last_name", EmitDefaultValue = false)]
        public string LastName { get; set; }

        /// <summary>"true", "false" or "queued"; null when the backend has not decided.</summary>
        [DataMember(Name = "us_compliance_approved", EmitDefaultValue = false)]
        public string UsComplianceApproved { get; set; }
    }

    /// <summary>The user as created on the backend.</summary>
    [DataContract(Name = "users")]
    public class User
    {
        [DataMember(Name = "language")]
        public string Language { get; set; }

        [DataMember(Name = "gdpr_consent")]
        public string GdprConsent { get; set; }
    }

    /// <summary>An installed app on this device.</summary>
    [DataContract(Name = "app-instances")]
    public class AppInstance
    {
        [DataMember(Name = "app_version", EmitDefaultValue = false)]
        public string AppVersion { get; set; }

        [DataMember(Name = "state", EmitDefaultValue = false)]
        public string State { get; set; }

        [DataMember(Name = "download_source", EmitDefaultValue = false)]
        public string DownloadSource { get; set; }

        [DataMember(Name = "bundle_id", EmitDefaultValue = false)]
        public string BundleId { get; set; }

        [DataMember(Name = "service", EmitDefaultValue = false)]
        public string Service { get; set; }
    }

    /// <summary>What the tray icon of another product shows for us.</summary>
    [DataContract(Name = "systray_icon_status")]
    public class ExternalSystrayIconStatus
    {
        [DataMember(Name = "show_custom_icon")]
        public bool ShowCustomIcon { get; set; }

        [DataMember(Name = "tooltip_text", EmitDefaultValue = false)]
        public string TooltipText { get; set; }

        [DataMember(Name = "custom_icon", EmitDefaultValue = false)]
        public CustomIconData CustomIcon { get; set; }
    }

    [DataContract]
    public class CustomIconData
    {
        [DataMember(Name = "path")]
        public string Path { get; set; }

        [DataMember(Name = "signature_path")]
        public string SignaturePath { get; set; }

        [DataMember(Name = "identifier")]
        public string Identifier { get; set; }
    }
}
