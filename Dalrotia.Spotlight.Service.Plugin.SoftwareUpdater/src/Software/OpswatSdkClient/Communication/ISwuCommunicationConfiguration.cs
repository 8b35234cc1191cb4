/*
 * Adds to the communication configuration a flag for whether every command send should connect
 * first.
 */
namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient.Communication
{
    using Dalrotia.Spotlight.Common.Communication.Interface;

    public interface ISwuCommunicationConfiguration: ICommunicationConfiguration
    {
        bool AlwaysConnectOnSendCommand { get; }
    }
}
