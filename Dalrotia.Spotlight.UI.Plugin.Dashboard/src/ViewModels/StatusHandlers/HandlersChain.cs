using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Dashboard.ViewModels.StatusHandlers
{
    /// <summary>
    /// Unknown status first, then the licence, restart and update problems, and last the protection
    /// status, which claims whatever is left.
    /// </summary>
    [ExportEx(typeof(IHandlersChain))]
    internal sealed class HandlersChain : IHandlersChain
    {
        public HandlersChain(
            UnknownStatus unknown,
            LicenseActivationFailedStatus licenseActivationFailed,
            RestartRequiredStatus restartRequired,
            UpdateFailedInternetConnectionErrorStatus updateConnectionError,
            UpdateFailedGenericErrorStatus updateError,
            ProtectionStatus protection)
        {
            Chain = unknown
                .AddNext(licenseActivationFailed)
                .AddNext(restartRequired)
                .AddNext(updateConnectionError)
                .AddNext(updateError)
                .AddNext(protection);
        }

        public StatusHandler Chain { get; }
    }
}
