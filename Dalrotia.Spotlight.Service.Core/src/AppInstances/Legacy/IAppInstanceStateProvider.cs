/*
 * Declares the legacy state enum, whose default value is Unknown, and a provider exposing a name
 * and GetState.
 */
namespace Dalrotia.Spotlight.Service.Core.AppInstances.Legacy
{
    internal enum AppInstanceState
    {
        Unknown,
        NotInstalled,
        Deactivated,
        Active,
    }

    internal interface IAppInstanceStateProvider
    {
        string Name { get; }

        AppInstanceState GetState();
    }
}
