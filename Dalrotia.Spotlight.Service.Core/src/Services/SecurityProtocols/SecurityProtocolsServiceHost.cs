using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Spotlight.Common.Communication.Host;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Services.SecurityProtocols
{
    /// <summary>
    /// Sets the machine's Schannel protocols, which the UI's embedded web pages connect with, to
    /// TLS 1.2 or above while a page shows, and brings the configuration that was there back
    /// afterwards. Protocols the system does not support are left alone.
    /// </summary>
    [ExportEx(typeof(ISecurityProtocolsServiceHost))]
    internal sealed class SecurityProtocolsServiceHost : HostBaseService, ISecurityProtocolsServiceHost
    {
        private readonly IReadOnlyList<ISecureChannel> _channels;
        private readonly object _lock = new object();
        private bool _enforced;

        public SecurityProtocolsServiceHost(IHostCommunicationService communicationService, Func<SecurityProtocolVersion, ISecureChannel> createChannel)
            : base(communicationService)
        {
            _channels = Enum.GetValues(typeof(SecurityProtocolVersion)).Cast<SecurityProtocolVersion>()
                .Select(createChannel)
                .Where(channel => channel.IsSupported())
                .ToList();
        }

        protected override Type ClientServiceType => typeof(ISecurityProtocolsServiceClient);

        /// <summary>
        /// Each protocol's configuration is moved to its backup once (a second call keeps the first
        /// backup), then its client side is turned on for TLS 1.2 and above and off below.
        /// </summary>
        public DefaultResponse EnforceTls12OrAbove()
        {
            lock (_lock)
            {
                _enforced = true;
                return ToResponse(_channels.Select(Enforce).ToList());
            }
        }

        /// <summary>
        /// Deletes each protocol's enforced configuration and restores its backup. Without Force only
        /// what this service enforced is restored; Force also restores the backups an earlier run
        /// left.
        /// </summary>
        public DefaultResponse RestoreConfiguration(SecurityProtocolsRestoreConfigurationArgs args)
        {
            lock (_lock)
            {
                if (!_enforced && !args.Force)
                {
                    return DefaultResponse.Ok;
                }

                var results = _channels.Where(channel => _enforced || channel.HasBackup()).Select(Restore).ToList();
                _enforced = false;
                return ToResponse(results);
            }
        }

        private static bool Enforce(ISecureChannel channel)
        {
            if (!channel.HasBackup() && channel.HasConfiguration() && !channel.MoveToBackup())
            {
                return false;
            }

            var enabled = channel.Protocol >= SecurityProtocolVersion.Tls12;
            channel.Client.Enabled = enabled;
            channel.Client.DisabledByDefault = !enabled;
            return true;
        }

        private static bool Restore(ISecureChannel channel)
        {
            return channel.Delete() && (!channel.HasBackup() || channel.RestoreFromBackup());
        }

        private static DefaultResponse ToResponse(IEnumerable<bool> results)
        {
            return new DefaultResponse { Response = results.All(succeeded => succeeded) ? EResponse.Ok : EResponse.Error };
        }
    }
}
