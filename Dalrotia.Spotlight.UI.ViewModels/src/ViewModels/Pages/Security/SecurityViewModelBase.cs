/*
 * Abstract base for Security sub-page view models. It holds the product and, when shown, reports a
 * telemetry screen event keyed by the concrete type name.
 */
using System.Runtime.Versioning;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.UI.Common.ViewModels;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Security;

public abstract class SecurityViewModelBase : ViewModel
{
    protected IProduct Product { get; }

    protected SecurityViewModelBase(ITelemetryServiceClient telemetryService, ITranslator translator,IProduct product) : base(telemetryService, translator)
    {
        Product = product;
    }

    public override void OnShowView(object previousViewModel)
    {
        var viewKey = GetType().Name;
        if (viewKey.EndsWith("ViewModel"))
        {
            // For example, "FirewallViewModel" becomes "security_Firewall". A name without the
            // suffix is sent unchanged.
            viewKey = "security_" + viewKey.Substring(0, viewKey.Length - "ViewModel".Length);
        }

        this.TelemetryService.ShowScreen(new TelemetryShowScreenArgs
        {
            ViewKey = viewKey,
        });
    }

}
