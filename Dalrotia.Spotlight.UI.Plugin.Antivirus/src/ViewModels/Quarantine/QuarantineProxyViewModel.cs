using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Core.Ui.Animations;
using Dalrotia.Spotlight.UI.Common.MainMenu;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Security;
using DryIocAttributes;
using ITranslator = Dalrotia.Spotlight.Common.Interface.ITranslator;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Quarantine
{
    /// <summary>
    /// Hosts the quarantine pages (list, restore report, report details) inside the security area
    /// and chooses the slide direction from each page's place in _views.
    /// </summary>
    [ExportEx]
    [Navigation(typeof(SecurityViewModel))]
    public class QuarantineProxyViewModel : IntegratedToolProxyViewModel<ISecurityViewModel>
    {
        /// <summary>
        /// Order defines navigation depth: moving to a later entry slides left, moving to an
        /// earlier one slides right. Unknown pages map to the empty first entry.
        /// </summary>
        private readonly List<string> _views = new[]
        {
            string.Empty,
            nameof(QuarantineListViewModel),
            nameof(QuarantineDoneViewModel),
            nameof(QuarantineDoneDetailsViewModel)
        }.Select(TrimName).ToList();

        public QuarantineProxyViewModel(ITelemetryServiceClient telemetryService, ITranslator translator, IViewResolver viewResolver, IMainMenuModel mainMenuModel, IProduct product, ISecurityViewModel securityViewModel)
            : base(telemetryService, translator, viewResolver, mainMenuModel, product, securityViewModel)
        {
        }

        public override Type DefaultViewModel => typeof(QuarantineListViewModel);

        protected override void GetAnimationProperties(object newView, out Direction direction, out AnimationType animation)
        {
            var from = ToKnownViewName(ActivePage);
            var to = ToKnownViewName(newView);
            direction = _views.IndexOf(from) <= _views.IndexOf(to) ? Direction.Left : Direction.Right;
            animation = AnimationType.Progression;
        }

        private string ToKnownViewName(object view)
        {
            var result = TrimName(view?.GetType().Name ?? string.Empty);
            return _views.Contains(result) ? result : string.Empty;
        }

        private static string TrimName(string name)
        {
            return name?.Replace(nameof(ViewModel), string.Empty).Replace("View", string.Empty);
        }
    }
}
