/*
 * Manages two generated ids, machine and telemetry, each stored as a named value under the
 * product's common registry key. An id is read from the registry on first use and cached in
 * memory. It is created and written back only when the stored value is blank. Deleting clears both
 * the cached field and the registry value, so the next request reads again and generates a new id
 * if needed.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils;
using DryIocAttributes;
using Microsoft.Win32;

namespace Dalrotia.Spotlight.Service.Core.Devices.Common
{
    [ExportEx(typeof(IGeneratedDeviceInfo))]
    public class GeneratedDeviceInfo : IGeneratedDeviceInfo
    {
        public GeneratedDeviceInfo(IRegistry registry)
        {
            // A single lock object is shared by both ids, so creating or deleting one is
            // serialized against the other.
            object locker = new object();
            _machineId = new SynchronizedId(registry, locker, "machine");
            _telemetryId = new SynchronizedId(registry, locker, "telemetry");
        }

        public string GetMachineId() => _machineId.GetOrCreate();

        public string GetTelemetryId() => _telemetryId.GetOrCreate();

        public void DeleteMachineId() => _machineId.Delete();

        public void DeleteTelemetryId() => _telemetryId.Delete();

        private readonly SynchronizedId _machineId;
        private readonly SynchronizedId _telemetryId;

        private sealed class SynchronizedId
        {
            public SynchronizedId(IRegistry registry, object locker, string registryValueName)
            {
                _registry = registry;
                _locker = locker;
                _registryValueName = registryValueName;
            }

            public void Delete()
            {
                lock (_locker)
                {
                    // Clearing the cached value forces the next GetOrCreate back to the registry.
                    _value = null;
                    _registry.DeleteValue(_commonRegKey, _registryValueName, false);
                }
            }

            public string GetOrCreate()
            {
                // Fast path without locking once a value is cached. The check is repeated inside
                // the lock, so two threads racing on first use cannot create different ids.
                if (!string.IsNullOrWhiteSpace(_value))
                {
                    return _value;
                }

                lock (_locker)
                {
                    if (!string.IsNullOrWhiteSpace(_value))
                    {
                        return _value;
                    }

                    // Stored values longer than 40 characters are cut to their first 40, the
                    // length of ids created here.
                    _value = Truncate((string) _registry.GetValue(_commonRegKey, _registryValueName, string.Empty, false));

                    if (!string.IsNullOrWhiteSpace(_value))
                    {
                        return _value;
                    }

                    _value = CreateNewId();
                    _registry.SetValue(_commonRegKey, _registryValueName, _value, RegistryValueKind.String, false);
                    return _value;
                }
            }

            /// <summary>
            /// 32 hex characters from one GUID in "N" format plus the first 8 of a second give a
            /// 40-character lowercase hex id.
            /// </summary>
            private static string CreateNewId() => (Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N").Substring(0, 8)).ToLowerInvariant();

            /// <summary>
            /// A null input passes through unchanged, since the lifted length comparison is false
            /// for null.
            /// </summary>
            private static string Truncate(string input) => input?.Length > 40 ? input.Substring(0, 40) : input;

            private readonly IRegistry _registry;
            private readonly object _locker;
            private readonly string _registryValueName;
            private readonly string _commonRegKey = ProductDefinitions.CommonRegKey;
            private string _value;
        }
    }
}
