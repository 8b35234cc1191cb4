/*
 * Exported as IOpswatUriConfiguration, it supplies the fixed base address from which the SDK
 * database is downloaded.
 */
using DryIocAttributes;
using System;

namespace Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Utils
{
    [ExportEx(typeof(IOpswatUriConfiguration))]
    internal class OpswatUriConfiguration : IOpswatUriConfiguration
    {
        public Uri DatabaseCdnUri => new Uri("https://downloads.example/download/opswat-sdk-database/");
    }
}
