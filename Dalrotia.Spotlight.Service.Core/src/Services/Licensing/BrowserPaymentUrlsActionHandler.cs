/*
 * Handles notification actions that ask for a payment page to open in an external browser. Handle
 * only queues HandleAsync on a thread-pool thread, so the caller gets control back before any URL
 * is fetched. The background step converts the current main license to payment details and asks
 * the URL provider for a URL built from those details and the action's parameters. If a URL comes
 * back, it is opened in a browser for the active session that impersonation reports. If there is
 * no URL or no active session, nothing is opened.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Core.Notifications;
using Dalrotia.Spotlight.Service.Core.Services.Licensing.Renewal;
using Dalrotia.Spotlight.Service.Licensing;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Core.Services.Licensing
{
    [ExportEx(typeof(INotificationActionHandler))]
    public class BrowserPaymentUrlsActionHandler : INotificationActionHandler
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<BrowserPaymentUrlsActionHandler>();
        private readonly IPaymentUrlProvider _paymentUrlProvider;
        private readonly ILicenseProvider _licenseProvider;
        private readonly IBrowserPaymentUrlOpener _browserOpener;
        private readonly IImpersonate _impersonate;
        private readonly ITaskRunner _taskRunner;
        private readonly IPaymentLicenseDetailsConverter _licenseConverter;

        public BrowserPaymentUrlsActionHandler(IPaymentUrlProvider paymentUrlProvider, ILicenseProvider licenseProvider, IBrowserPaymentUrlOpener browserOpener, IImpersonate impersonate,
            ITaskRunner taskRunner, IPaymentLicenseDetailsConverter licenseConverter)
        {
            _paymentUrlProvider = paymentUrlProvider;
            _licenseProvider = licenseProvider;
            _browserOpener = browserOpener;
            _impersonate = impersonate;
            _taskRunner = taskRunner;
            _licenseConverter = licenseConverter;
        }

        public bool CanHandle(Trigger trigger, NotificationAction action)
        {
            // The null-conditional makes a null action yield null, which fails the comparison, so
            // this returns false instead of throwing.
            return action?.Command == "open_payments_url_in_external_browser";
        }

        public void Handle(Trigger trigger, NotificationAction action)
        {
            // The task is not awaited here, so Handle returns before the license is read or the
            // browser is opened.
            _taskRunner.StartOnThreadPoolThread(() => HandleAsync(action));
        }

        private async Task HandleAsync(NotificationAction action)
        {
            _logger.Debug("Handling action {Command}", action.Command);
            // The main license is read when the queued work runs, not when Handle is called, and
            // the trigger plays no part.
            var license = _licenseConverter.Convert(_licenseProvider.GetMainLicense());
            (await _paymentUrlProvider.GetUrlAsync(license, action.Parameters, CancellationToken.None)).MatchSome(OpenInBrowser);
        }

        private void OpenInBrowser(Uri uri)
        {
            // The browser is opened only when an active session id exists, and it is targeted at
            // that session.
            _impersonate.GetActiveSessionId().MatchSome(activeSessionId => _browserOpener.Open(uri, activeSessionId));
        }
    }
}
