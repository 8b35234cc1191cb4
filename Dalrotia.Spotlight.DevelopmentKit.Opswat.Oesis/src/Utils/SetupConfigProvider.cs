/*
 * Builds the setup JSON for the SDK. SetupConfiguration maps each option to a snake_case key
 * through its DataMember name. SetupConfigProvider fills a fixed subset of these options, wraps
 * the object under a "config" key and serializes it with the injected IJsonConverter. The database
 * address comes from IOpswatUriConfiguration, so changing that export changes the generated
 * config. Every value-type option is nullable, so an option left unset stays null rather than
 * becoming false or zero.
 */
using Dalrotia.Spotlight.Common.Utils.Serialization;
using DryIocAttributes;
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Utils
{
    [DataContract]
    public class SetupConfiguration
    {
        // Logging
        [DataMember(Name = "enable_pretty_print")]
        public bool? EnablePrettyPrint { get; set; }

        [DataMember(Name = "online_mode")]
        public bool? OnlineMode { get; set; }

        [DataMember(Name = "silent_mode")]
        public bool? SilentMode { get; set; }

        // Server 
        [DataMember(Name = "server_timeout")]
        public int? ServerTimeout { get; set; }

        // Cache 
        [DataMember(Name = "caching")]
        public bool? Caching { get; set; }

        [DataMember(Name = "cache_location")]
        public string CacheLocation { get; set; }

        // License 
        [DataMember(Name = "license_location")]
        public string LicenseLocation { get; set; }

        [DataMember(Name = "license_key_bytes")]
        public string LicenseKeyBytes { get; set; }

        [DataMember(Name = "license_bytes")]
        public string LicenseBytes { get; set; }

        [DataMember(Name = "passkey_string")]
        public string LicensePassKey { get; set; }

        [DataMember(Name = "secure_cache")]
        public bool? SecureCache { get; set; }

        // Service 
        [DataMember(Name = "service_mode")]
        public bool? ServiceMode { get; set; }

        // Proxy
        [JsonConverter(typeof(SafeStringEnumConverter), Proxy.NoProxy)]
        public enum Proxy
        {
            /// <summary>
            /// The first member has the value 0, and it is also the value passed to
            /// SafeStringEnumConverter in the attribute above.
            /// </summary>
            NoProxy,
            ProxyNamed,
            ProxyReg,
            ProxyIE,
            ProxyAutoDiscover
        }

        [DataMember(Name = "proxy_type")]
        public Proxy? ProxyType { get; set; }

        [DataMember(Name = "proxy_name")]
        public string ProxyName { get; set; }

        [DataMember(Name = "proxy_port")]
        public int? ProxyPort { get; set; }


        // Debug 
        [DataMember(Name = "mockup_mode")]
        public bool? MockupMode { get; set; }

        [DataMember(Name = "async_api_mode")]
        public AsyncApiMode? AsynchronousApiMode { get; set; }

        [DataMember(Name = "json_io_validation")]
        public bool? JsonIoValidation { get; set; }

        [DataMember(Name = "low_resource_setup")]
        public bool? LowResourceSetup { get; set; }

        [DataMember(Name = "online_database_uri")]
        public string OnlineDatabaseUri { get; set; }

        [DataMember(Name = "secure_protocol")]
        public string SecureProtocol { get; set; }

        /// <summary>
        /// Unlike Proxy, this enum has no JsonConverter attribute, so its JSON form is whatever the
        /// injected converter produces for enums by default.
        /// </summary>
        public enum AsyncApiMode
        {
            CompletelyDisabled,
            FullyEnabled,
            Mixed
        }
    }

    [ExportEx(typeof(ISetupConfigProvider))]
    internal sealed class SetupConfigProvider : ISetupConfigProvider
    {
        private readonly IJsonConverter _jsonConverter;
        private readonly IOpswatUriConfiguration _uriConfig;

        public SetupConfigProvider(IJsonConverter jsonConverter, IOpswatUriConfiguration uriConfig)
        {
            _jsonConverter = jsonConverter;
            _uriConfig = uriConfig;
        }

        public string GetConfig()
        {
            // Wrapping the options in ConfigContainer puts them all under a top-level property,
            // for example {"config":{"online_mode":true,...}}.
            return _jsonConverter.SerializeObject(new ConfigContainer { Config = CreateConfig() });
        }

        private SetupConfiguration CreateConfig()
        {
            // Only these five options are set here, and every other property stays null.
            return new SetupConfiguration
            {
                LicensePassKey = "<LICENSE_PASSKEY>",
                OnlineDatabaseUri = _uriConfig.DatabaseCdnUri.ToString(),
                OnlineMode = true,
                ServiceMode = true,
                SecureProtocol = "SECURE_PROTOCOL_TLS1_2"
            };
        }

        /// <summary>
        /// Private holder whose only job is to give the serialized output its outer "config"
        /// object.
        /// </summary>
        [DataContract]
        private class ConfigContainer
        {
            [DataMember(Name = "config")]
            public SetupConfiguration Config
            {
                get;
                set;
            }
        }
    }
}
