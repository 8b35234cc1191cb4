/*
 * Shared base for firewall notification view models. It passes its services to
 * BuiltinContentViewModel with a default size of 292 by 440, which subclasses may override. It
 * also supplies a Title made of the company name, a space, and the translated firewall
 * notification title.
 */
namespace Dalrotia.Spotlight.UI.Application.Messaging.ViewModels.Firewall
{
    using Dalrotia.Spotlight.Common.Interface;
    using Dalrotia.Spotlight.Common.Interface.Services;
    using Dalrotia.Spotlight.Common.Utils;
    using Dalrotia.Spotlight.UI.Application.Messaging.Interfaces;
    using Dalrotia.Spotlight.UI.Application.Messaging.Models;

    internal abstract class FirewallNotificationViewModelBase : BuiltinContentViewModel
    {
        protected FirewallNotificationViewModelBase(
            IWindowPositioner windowPositioner,
            INotificationModel model,
            ITelemetryServiceClient telemetry,
            ITranslator translator,
            double height = 292,
            double width = 440)
            : base(windowPositioner, model, telemetry, translator, height, width)
        {
        }

        public string Title => $"{ProductDefinitions.CompanyName} {Translation.Translate("FirewallNotificationTitle")}";
    }
}
