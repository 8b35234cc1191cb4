/*
 * Supplies the profile's mail address to the NCP ping under key "M", with a null value when the
 * profile provider has none.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Telemetry.Ping
{
    using System.Collections.Generic;
    using Dalrotia.Spotlight.Common.Interface.Arguments;
    using Dalrotia.Spotlight.Service.Licensing.Profile;
    using DryIocAttributes;

    [ExportEx(typeof(IPingParamsProvider), IfAlreadyExported.AppendNotKeyed)]
    internal class AccountParamsProvider : IPingParamsProvider
    {
        private readonly IProfileProvider _profileProvider;
        public AccountParamsProvider(IProfileProvider profileProvider)
        {
            _profileProvider = profileProvider;
        }

        /// <summary>
        /// The address is read on each call, so every ping reflects the current profile.
        /// </summary>
        public IReadOnlyDictionary<string, string> GetParams(NcpTelemetryArgs args)
        {
            return new Dictionary<string, string>
            {
                ["M"] = _profileProvider.GetMailAddress().ValueOr((string) null),
            };
        }
    }
}
