/*
 * Registers with DryIoc as the legacy configuration factory; each Create call returns a new
 * AntivirusConfiguration that shares the one injected ACP broker.
 */
using Dalrotia.Acp;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.Common;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Legacy
{
  [ExportEx(typeof(ILegacyAntivirusConfigurationFactory))]
  public class AntivirusConfigurationFactory : ILegacyAntivirusConfigurationFactory
  {
    private readonly IAcpMessageBroker _acpMessageBroker;

    public AntivirusConfigurationFactory(IAcpMessageBroker acpMessageBroker)
    {
      _acpMessageBroker = acpMessageBroker;
    }

    public IAntivirusConfiguration Create()
    {
      return new AntivirusConfiguration(_acpMessageBroker);
    }
  }
}
