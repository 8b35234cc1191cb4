namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services
{
    using System;

    /// <summary>
    /// True while the NCP configuration holds both an access token and an endpoint id.
    /// </summary>
    internal interface IConfigurationUpdateFeed : IObservable<bool>
    {
    }
}
