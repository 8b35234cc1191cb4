/*
 * Handles a "renew_license" notification action by launching the main UI in one of two ways.
 * Handle builds one parameters provider from the action, then asks ILicenseRetrieval for a license
 * matching the trigger and action. A found license goes to RenewLicense, where the renewal factory
 * combines the license details with those parameters; no license sends only the action parameters
 * to PurchaseNewLicense. Both paths launch through StartMainUi, inherited from
 * ProcessLauncherBase, which receives the impersonation service through the constructor.
 */
using Dalrotia.Spotlight.Common.Interface.CommandLine;
using Dalrotia.Spotlight.Common.Interface.Scheduler;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Core.Foundation;
using Dalrotia.Spotlight.Service.Core.Notifications;
using Dalrotia.Spotlight.Service.Core.Utils;
using Dalrotia.Spotlight.Service.Core.Utils.CommandLine;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Core.Services.Licensing.Renewal
{
    /// <summary>
    /// Handles "renew_license" by opening the desktop app on license activation, or on the purchase
    /// shortcut when no license to renew can be found.
    /// </summary>
    [ExportEx(typeof(INotificationActionHandler))]
    internal sealed class RenewActionHandler : ProcessLauncherBase, INotificationActionHandler
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<RenewActionHandler>();
        /// <summary>
        /// Retrieve returns an optional license, and its empty case alone picks the purchase path
        /// over renewal.
        /// </summary>
        private readonly ILicenseRetrieval _licenseRetrieval;
        private readonly IFactory<Common.Interface.Notifications.NotificationAction, INotificationActionParametersProvider> _parametersProviderFactory;
        /// <summary>
        /// Builds the renewal query provider from the action's parameters provider and the
        /// retrieved license details, so one object carries both sets of values.
        /// </summary>
        private readonly IFactory<INotificationActionParametersProvider, Common.Interface.Connect.PaymentLicenseDetails, IRenewalAdditionalParameterProvider> _renewalParametersProviderFactory;

        /// <summary>
        /// The impersonation service goes only to the base class; this handler keeps no reference
        /// to it.
        /// </summary>
        public RenewActionHandler(
            IImpersonate impersonate,
            ILicenseRetrieval licenseRetrieval,
            IFactory<Common.Interface.Notifications.NotificationAction, INotificationActionParametersProvider> parametersProviderFactory,
            IFactory<INotificationActionParametersProvider, Common.Interface.Connect.PaymentLicenseDetails, IRenewalAdditionalParameterProvider> renewalParametersProviderFactory)
            : base(impersonate)
        {
            _licenseRetrieval = licenseRetrieval;
            _parametersProviderFactory = parametersProviderFactory;
            _renewalParametersProviderFactory = renewalParametersProviderFactory;
        }

        public bool CanHandle(Common.Interface.Notifications.Trigger trigger, Common.Interface.Notifications.NotificationAction action)
        {
            // A null action yields a null Command, which does not equal the string, so null
            // actions are declined instead of throwing.
            return action?.Command == "renew_license";
        }

        public void Handle(Common.Interface.Notifications.Trigger trigger, Common.Interface.Notifications.NotificationAction action)
        {
            // The parameter provider is created before retrieval because both the renewal and the
            // purchase paths pass it to the UI.
            var parameterProvider = _parametersProviderFactory.Create(action);
            // Retrieval and the choice of path happen synchronously on the caller's thread before
            // Handle returns.
            _licenseRetrieval.Retrieve(trigger, action)
                .Match(
                    license => RenewLicense(license, parameterProvider),
                    () =>
                    {
                        _logger.Warning("Unable to start license renewal: no matching license found. Starting purchase flow instead");
                        PurchaseNewLicense(parameterProvider);
                    });
        }

        private void RenewLicense(Common.Interface.Connect.PaymentLicenseDetails licenseDetails, INotificationActionParametersProvider actionParameters)
        {
            // Renewal runs in the active user session, with the retrieved license details added to
            // the query parameters.
            var commandLineArg = new CommandLineArgument(CommandLineActionId.RenewLicense, acceptAdditionalParams: true);
            var renewalParameters = _renewalParametersProviderFactory.Create(actionParameters, licenseDetails);
            StartMainUi(commandLineArg.WithQueryParameters(renewalParameters));
        }

        /// <summary>
        /// Typed as IAdditionalParametersProvider, so the notification parameters provider from
        /// Handle is passed without the license-specific wrapper used for renewal.
        /// </summary>
        private void PurchaseNewLicense(IAdditionalParametersProvider actionParameters)
        {
            // The fallback opens the "get_prime" shortcut and carries only the original action
            // parameters.
            var commandLineArgs = new[]
            {
                new CommandLineArgument(CommandLineActionId.ShowPlans, "get_prime", true)
                    .WithQueryParameters(actionParameters)
            };
            StartMainUi(commandLineArgs);
        }
    }
}
