/*
 * Extends the shared request parameters with fields for the main product: download source,
 * installed and current .NET versions, WebView2 version, SHA-2 support and the client migration
 * flag. Like the base members, each of them is marked required in the data contract.
 */
using System.Runtime.Serialization;

namespace Dalrotia.Spotlight.Common.Updater.UpdateBridge
{
    /// <inheritdoc />
    [DataContract]
    public class SpotlightCommandParams : CommandParams
    {
        [DataMember(Name = "downloadSource", IsRequired = true)]
        public string DownloadSource { get; set; }

        [DataMember(Name = "dotNetInstalledVersion", IsRequired = true)]
        public string DotNetInstalledVersion { get; set; }

        [DataMember(Name = "dotNetCurrentVersion", IsRequired = true)]
        public string DotNetCurrentVersion { get; set; }

        [DataMember(Name = "webView2Version", IsRequired = true)]
        public string WebView2Version { get; set; }

        [DataMember(Name = "isSha2Supported", IsRequired = true)]
        public bool IsSha2Supported { get; set; }

        [DataMember(Name = "isDalrotiaClientMigrationEnabled", IsRequired = true)]
        public bool IsDalrotiaClientMigrationEnabled { get; set; }
    }
}
