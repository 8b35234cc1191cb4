/*
 * Stamps each NCP ping with the injected clock's current UTC time under key "A".
 */
namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Telemetry.Ping
{
    using System.Collections.Generic;
    using System.Globalization;
    using Dalrotia.Spotlight.Common.Interface.Arguments;
    using Dalrotia.Spotlight.Common.Utils.Timer;
    using DryIocAttributes;

    [ExportEx(typeof(IPingParamsProvider), IfAlreadyExported.AppendNotKeyed)]
    internal class TimeParamsProvider : IPingParamsProvider
    {
        private readonly IClock _clock;

        public TimeParamsProvider(IClock clock)
        {
            _clock = clock;
        }

        /// <summary>
        /// Formatted with the invariant culture, so the text does not vary with the machine's
        /// regional settings.
        /// </summary>
        public IReadOnlyDictionary<string, string> GetParams(NcpTelemetryArgs args)
        {
            return new Dictionary<string, string>
            {
                ["A"] = _clock.UtcNow.ToString(CultureInfo.InvariantCulture)
            };
        }
    }
}
