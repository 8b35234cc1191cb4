/*
 * Factory whose Create returns an IAntivirusScanner instance on each call.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Common
{
    public interface ILegacyAntivirusScannerFactory
    {
        IAntivirusScanner Create();
    }
}
