/*
 * Manages one SChannel protocol's registry key under the Protocols key. The key name comes from
 * the SchannelNameAttribute on the protocol enum member. The class exposes Client and Server
 * configuration wrappers for that key's subkeys. It can move the key to a "Backup " sibling and
 * restore it, delete the key, and report whether configuration or a backup exists. The public
 * constructor builds the default Client and Server paths; the internal one accepts configurations
 * supplied by the caller.
 */
using System;
using System.IO;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Core.Enums;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Services.SecurityProtocols
{
    [ExportEx(typeof(ISecureChannel))]
    [TransientReuse]
    internal sealed class SecureChannel : ISecureChannel
    {
        /// <summary>
        /// Path.Combine is used to join registry segments, which works because it inserts a
        /// backslash between them.
        /// </summary>
        private const string ProtocolsKeyName = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\SecurityProviders\SCHANNEL\Protocols";
        private readonly IRegistry _registry;
        private readonly IEnvironment _environment;

        /// <summary>
        /// Uses default Schannel registry keys
        /// </summary>
        public SecureChannel(SecurityProtocolVersion protocol, IRegistry registry, IEnvironment environment)
            : this(
            protocol,
            registry,
            environment,
            new SecureChannelConfiguration(Path.Combine(ProtocolsKeyName, GetProtocolRegistryKeyName(protocol), "Client"), registry),
            new SecureChannelConfiguration(Path.Combine(ProtocolsKeyName, GetProtocolRegistryKeyName(protocol), "Server"), registry))
        {
        }

        internal SecureChannel(SecurityProtocolVersion protocol,
            IRegistry registry,
            IEnvironment environment,
            ISecureChannelConfiguration client,
            ISecureChannelConfiguration server)
        {
            _registry = registry;
            _environment = environment;

            Protocol = protocol;
            ProtocolRegistryKeyName = GetProtocolRegistryKeyName(Protocol);
            // The backup is a sibling under Protocols; a protocol key N is backed up as "Backup
            // N".
            BackupProtocolRegistryKeyName = "Backup " + ProtocolRegistryKeyName;
            Client = client;
            Server = server;
        }

        public ISecureChannelConfiguration Client { get; }
        public ISecureChannelConfiguration Server { get; }

        public SecurityProtocolVersion Protocol { get; }

        private string BackupProtocolRegistryKeyName { get; }
        private string ProtocolRegistryKeyName { get; }

        public bool MoveToBackup()
        {
            // Renames the key within the Protocols key; RestoreFromBackup does the reverse rename,
            // and both return whatever RenameKey reports.
            return _registry.RenameKey(ProtocolsKeyName, ProtocolRegistryKeyName, BackupProtocolRegistryKeyName);
        }

        public bool RestoreFromBackup()
        {
            return _registry.RenameKey(ProtocolsKeyName, BackupProtocolRegistryKeyName, ProtocolRegistryKeyName);
        }

        public bool Delete()
        {
            var key = Path.Combine(ProtocolsKeyName, ProtocolRegistryKeyName);
            // A missing key counts as success, and DeleteKey is only called when the key exists.
            return !_registry.ContainsKey(null, key) || _registry.DeleteKey(null, key);
        }

        public bool HasConfiguration()
        {
            var key = Path.Combine(ProtocolsKeyName, ProtocolRegistryKeyName);
            // True if the protocol key itself holds any value, or if the Client or Server subkey
            // does; the checks stop at the first true one.
            return _registry.GetValueNames(null, key).Any()
                || !Client.IsEmpty()
                || !Server.IsEmpty();
        }

        public bool HasBackup()
        {
            var key = Path.Combine(ProtocolsKeyName, BackupProtocolRegistryKeyName);
            return _registry.ContainsKey(null, key);
        }

        public bool IsSupported()
        {
            // Only TLS 1.3 has a version check; every other protocol is treated as supported.
            if (Protocol != SecurityProtocolVersion.Tls13)
            {
                return true;
            }

            var minimalOsVersion = new Version(10, 0, 22000);
            // Requires OS version 10.0.22000 or later; an earlier build, such as 10.0.19045,
            // fails.
            return _environment.OsVersion.Version >= minimalOsVersion;
        }

        private static string GetProtocolRegistryKeyName(SecurityProtocolVersion protocol)
        {
            // The key name is the Name of the SchannelNameAttribute on the enum member, used both
            // for the protocol key and in its "Backup " name.
            return protocol.GetAttributes().Find<SchannelNameAttribute>().Name;
        }
    }
}
