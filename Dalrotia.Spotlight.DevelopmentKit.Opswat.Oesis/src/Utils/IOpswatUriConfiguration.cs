using System;

namespace Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Utils
{
    /// <summary>
    /// Where the SDK downloads its online database from.
    /// </summary>
    internal interface IOpswatUriConfiguration
    {
        Uri DatabaseCdnUri { get; }
    }
}
