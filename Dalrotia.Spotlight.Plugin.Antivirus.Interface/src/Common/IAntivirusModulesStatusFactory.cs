/*
 * Factory that produces the protection module status source and the antivirus updater, each
 * through its own create method.
 */
using Dalrotia.Spotlight.Common.Interface.Services.Antivirus;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Updater;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common
{
    public interface IAntivirusModulesStatusFactory
    {
        IProtectionModulesStatus CreateStatus();

        IAntivirusUpdater CreateUpdater();
    }
}
