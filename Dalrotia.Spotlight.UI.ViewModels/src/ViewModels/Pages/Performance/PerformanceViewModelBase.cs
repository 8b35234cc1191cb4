/*
 * Base for Performance sub-page view models. It keeps the product and resolves view keys through
 * the view resolver. When shown, it reports a telemetry screen event whose key comes from the
 * concrete type name.
 */
using System;
using System.Runtime.Versioning;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Common.ViewModels;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Performance;

public class PerformanceViewModelBase : ViewModel
{
    private readonly IViewResolver _viewResolver;

    protected PerformanceViewModelBase(ITelemetryServiceClient telemetryService, 
        ITranslator translator,
        IViewResolver viewResolver,
        IProduct product) :
        base(telemetryService, translator) =>
        (_viewResolver, Product) = (viewResolver, product);

    protected IProduct Product { get; }

    public override void OnShowView(object previousViewModel)
    {
        var viewKey = GetType().Name;
        if (viewKey.EndsWith("ViewModel"))
        {
            // For example, "DuplicateFileFinderViewModel" becomes
            // "performance_DuplicateFileFinder". A name without the suffix is sent unchanged and
            // without the prefix.
            viewKey = "performance_" + viewKey.Substring(0, viewKey.Length - "ViewModel".Length);
        }
        
        this.TelemetryService.ShowScreen(new TelemetryShowScreenArgs
        {
            ViewKey = viewKey,
            Source = ShowScreenSource.unknown
        });
    }

    protected string GetViewKey(Type type)
    {
        return _viewResolver.GetViewKey(type);
    }



}
