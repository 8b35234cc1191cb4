namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient.Communication
{
    using Dalrotia.Spotlight.Common.Communication.Interface;

    /// <summary>
    /// The connection to the self-hosted OPSWAT SDK worker, kept apart from the service's own
    /// connection service.
    /// </summary>
    internal interface IClientSelfHostedConnectionService : IConnectionServiceClient
    {
    }
}
