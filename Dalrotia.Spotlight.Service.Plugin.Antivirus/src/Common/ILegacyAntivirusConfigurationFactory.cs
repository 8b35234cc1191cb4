/*
 * Factory whose Create returns an IAntivirusConfiguration instance on each call.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Common
{
    public interface ILegacyAntivirusConfigurationFactory
    {
        IAntivirusConfiguration Create();
    }
}
