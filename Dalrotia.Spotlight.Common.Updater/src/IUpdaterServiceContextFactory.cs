/*
 * Supplies updater service contexts through a parameterless Create method.
 */
namespace Dalrotia.Spotlight.Common.Updater;

public interface IUpdaterServiceContextFactory
{
    IUpdaterServiceContext Create();
}
