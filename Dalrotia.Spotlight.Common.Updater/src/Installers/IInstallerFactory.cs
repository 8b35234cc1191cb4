/*
 * Maps an update description to an optional installer, which may hold no value.
 */
using Dalrotia.Spotlight.Common.Updater.UpdateBridge;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Common.Updater.Installers;

public interface IInstallerFactory
{
    Maybe<IComponentInstaller> Create(UpdateInfo info);
}
