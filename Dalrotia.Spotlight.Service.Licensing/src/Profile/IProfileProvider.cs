/*
 * Exposes the user's profile as a reactive Maybe and login state changes as a stream. It also
 * offers a refresh call and lookups for registration and mail address, each wrapped in Maybe;
 * implementations are disposable.
 */
using System;
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Core.Reactive;

namespace Dalrotia.Spotlight.Service.Licensing.Profile
{
    public interface IProfileProvider : IDisposable
    {
        IObservable<LoginStateChange> LoginStateChanges { get; }
        IReactiveProperty<Maybe<ProfileInfoData>> Profile { get; }
        void Refresh();
        Maybe<bool> IsUserRegistered();
        Maybe<string> GetMailAddress();
    }

    public enum LoginStateChange
    {
        None,
        LoggedIn,
        LoggedOut,
        LoginChanged
    }
}
