/*
 * Base for Privacy sub-page view models. It holds the product and, when shown, reports a telemetry
 * screen event keyed by the concrete type name.
 */
using System;
using System.Runtime.Versioning;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.UI.Common.ViewModels;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Privacy;

public class PrivacyViewModelBase : ViewModel
{
    protected IProduct Product { get; }

    protected PrivacyViewModelBase(ITelemetryServiceClient telemetryService, ITranslator translator,IProduct product) : base(telemetryService, translator)
    {
        Product = product;
    }

    public override void OnShowView(object previousViewModel)
    {
        var viewKey = GetType().Name;
        if (viewKey.EndsWith("ViewModel"))
        {
            // For example, "BrowserCleanupViewModel" becomes "privacy_BrowserCleanup". A name
            // without the suffix is sent unchanged. Only the view key is set on the event.
            viewKey = "privacy_" + viewKey.Substring(0, viewKey.Length - "ViewModel".Length);
        }

        this.TelemetryService.ShowScreen(new TelemetryShowScreenArgs
        {
            ViewKey = viewKey
        });
    }

}
