/*
 * Supplies the reason text for the page shown when crypto mining can't run on this machine, chosen
 * by whether the operating system is 64-bit.
 */
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Resources;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Performance;
using System.ComponentModel.Composition;

namespace Dalrotia.Spotlight.UI.Plugin.Crypto.ViewModels
{
    [Export]
    public class CryptoIncompatibleViewModel : PerformanceViewModelBase
    {
        private readonly IEnvironment _environment;

        public CryptoIncompatibleViewModel(ITelemetryServiceClient telemetryService, ITranslationManager translationManager, IViewResolver viewResolver, IProduct product, IEnvironment environment)
            : base(telemetryService, translationManager, viewResolver, product)
        {
            _environment = environment;
        }

        /// <summary>
        /// A 64-bit system gets the GPU reason and any other system gets the system reason; both
        /// texts come from the current translation.
        /// </summary>
        public string Reason => Translation.Translate(_environment.Is64BitOperatingSystem ? "CryptoNotCompatibleGpu" : "CryptoNotCompatibleSystem");
    }
}
