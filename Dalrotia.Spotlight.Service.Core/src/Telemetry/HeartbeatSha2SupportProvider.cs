/*
 * Reports whether SHA-2 is supported as a single boolean heartbeat property, read each time the
 * sequence is enumerated.
 */
using Dalrotia.Spotlight.Common.Telemetry;
using Dalrotia.Spotlight.Common.Utils;
using DryIocAttributes;
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Service.Core.Telemetry
{
    [ExportEx(typeof(IHeartbeatPropertiesProvider))]
    internal sealed class HeartbeatSha2SupportProvider : IHeartbeatPropertiesProvider
    {
        private readonly ISha2Encryption _sha2Encryption;

        public HeartbeatSha2SupportProvider(ISha2Encryption sha2Encryption)
        {
            _sha2Encryption = sha2Encryption;
        }

        public IEnumerable<KeyValuePair<string, object>> GetProperties()
        {
            yield return new KeyValuePair<string, object>("sha2_support", _sha2Encryption.IsSupported());
        }
    }
}
