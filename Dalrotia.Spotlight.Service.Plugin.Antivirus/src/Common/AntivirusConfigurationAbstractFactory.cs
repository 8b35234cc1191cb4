/*
 * Hands out an antivirus configuration through an exported Create method. The wrapped factory is
 * resolved lazily, so it is built only on the first Create call, and each call goes straight to
 * it.
 */
using System;
using DryIocAttributes;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Common
{
    public class AntivirusConfigurationAbstractFactory
    {
        private readonly Lazy<ILegacyAntivirusConfigurationFactory> _lazyAntivirusConfigurationFactory;

        public AntivirusConfigurationAbstractFactory(
            Lazy<ILegacyAntivirusConfigurationFactory> lazyAntivirusConfigurationFactory)
        {
            _lazyAntivirusConfigurationFactory = lazyAntivirusConfigurationFactory;
        }

        [ExportEx]
        public IAntivirusConfiguration Create()
        {
            return _lazyAntivirusConfigurationFactory.Value.Create();
        }
    }
}
