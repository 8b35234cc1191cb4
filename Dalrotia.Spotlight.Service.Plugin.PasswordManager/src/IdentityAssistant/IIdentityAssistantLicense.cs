using System;
using System.Reactive;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.Service.Plugin.PasswordManager.IdentityAssistant
{
    public interface IIdentityAssistantLicense : IDisposable
    {
        /// <summary>
        /// Emits whenever a licence may have changed.
        /// </summary>
        IObservable<Unit> Feed { get; }

        bool HasBundleLicense();

        Task<bool> HasStandaloneLicenseAsync();
    }
}
