/*
 * Supplies the named-pipe settings used to reach the self-hosted SDK host.
 */
namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient.Communication
{
  using Dalrotia.Spotlight.Common.Communication.Interface;
  using Dalrotia.Spotlight.Common.Utils;

  using DryIocAttributes;

  [ExportEx(typeof(ISwuCommunicationConfiguration))]
  internal class SwuCommunicationConfiguration : ISwuCommunicationConfiguration
  {
    /// <summary>
    /// The suffix keeps this pipe distinct from the shared host pipe name it extends.
    /// </summary>
    public string PipeName => ProductDefinitions.HostConnectionPipeName + ".SwuOpswatSdk";

    public bool AlwaysConnectOnSendCommand => false;
  }
}
