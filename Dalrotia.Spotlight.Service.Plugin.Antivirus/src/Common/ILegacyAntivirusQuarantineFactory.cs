/*
 * Factory whose Create returns an IAntivirusQuarantine instance on each call.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Common
{
    public interface ILegacyAntivirusQuarantineFactory
    {
        IAntivirusQuarantine Create();
    }
}
