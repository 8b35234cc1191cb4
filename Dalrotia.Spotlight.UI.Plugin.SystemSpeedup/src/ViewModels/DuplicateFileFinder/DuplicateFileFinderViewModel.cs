using System;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Core.Ui.Animations;
using Dalrotia.Spotlight.UI.Common.MainMenu;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Resources;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Performance;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.ViewModels.DuplicateFileFinder
{
    /// <summary>
    /// The integrated duplicate file finder: hosts its pages (folders, file types, search, no
    /// duplicates), starting at the folder choice.
    /// </summary>
    [ExportEx]
    [Navigation(typeof(PerformanceViewModel))]
    public class DuplicateFileFinderViewModel : IntegratedToolProxyViewModel<IPerformanceViewModel>
    {
        public DuplicateFileFinderViewModel(ITelemetryServiceClient telemetryService, ITranslator translator,
            IViewResolver viewResolver, IMainMenuModel mainMenuModel, IProduct product,
            IPerformanceViewModel performanceViewModel)
            : base(telemetryService, translator, viewResolver, mainMenuModel, product, performanceViewModel)
        {
        }

        public override Type DefaultViewModel => typeof(DuplicateFileFinderChooseFoldersViewModel);

        protected override void GetAnimationProperties(object newView, out Direction direction, out AnimationType animation)
        {
            direction = Direction.Forward;
            animation = AnimationType.NoSubscreenDirectional;
        }

        /// <summary>
        /// A running search keeps its page when the tool is left; it is not started again.
        /// </summary>
        protected override void OnHidingLeaveTool()
        {
            if (ActivePage?.GetType() == typeof(DuplicateFileFinderSearchingViewModel))
            {
                return;
            }

            base.OnHidingLeaveTool();
        }
    }
}
