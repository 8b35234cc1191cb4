/*
 * Keeps the most recently persisted exposed address in memory and hands it back on request; each
 * Persist replaces the previous value.
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.Service.Plugin.Ncp.Interface;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.Vpn
{
    [ExportEx(typeof(IExposedIpAddressStorage))]
    [ExportEx(typeof(IExposedIpAddressProvider))]
    internal sealed class ExposedIpAddressStorage : IExposedIpAddressStorage, IExposedIpAddressProvider
    {
        private Maybe<IExposedIpAddress> _exposedIpAddress;

        public void Persist(IExposedIpAddress ipAddress)
        {
            _exposedIpAddress = Maybe.Some(ipAddress);
        }

        /// <summary>
        /// Before any Persist call this returns the field's default value.
        /// </summary>
        public Maybe<IExposedIpAddress> Get()
        {
            return _exposedIpAddress;
        }
    }
}
