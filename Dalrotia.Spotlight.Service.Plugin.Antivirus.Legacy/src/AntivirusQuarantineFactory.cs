/*
 * Registers with DryIoc as the legacy quarantine factory; each Create call wraps the injected ACP
 * broker in a new AntivirusQuarantine.
 */
using Dalrotia.Acp;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.Common;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Legacy
{
  [ExportEx(typeof(ILegacyAntivirusQuarantineFactory))]
  public class AntivirusQuarantineFactory : ILegacyAntivirusQuarantineFactory
  {
    private readonly IAcpMessageBroker _acpMessageBroker;

    public AntivirusQuarantineFactory(IAcpMessageBroker acpMessageBroker)
    {
      _acpMessageBroker = acpMessageBroker;
    }

    public IAntivirusQuarantine Create()
    {
      return new AntivirusQuarantine(_acpMessageBroker);
    }
  }
}
