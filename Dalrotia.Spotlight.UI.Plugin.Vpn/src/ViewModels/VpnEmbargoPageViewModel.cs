/*
 * Backs a privacy page that shows a translated notice about a country-specific VPN restriction,
 * along with back navigation, a learn-more link and a breadcrumb trail. The description is rebuilt
 * from translated strings on each read, so a language change only needs a property-changed
 * notification to refresh it. The commands and breadcrumbs are built once in the constructor from
 * the injected services.
 */
using System.Collections.Generic;
using System.Windows.Input;
using DryIocAttributes;
using Prism.Commands;
using Dalrotia.Spotlight.UI.Resources;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Privacy;

namespace Dalrotia.Spotlight.UI.Plugin.Vpn.ViewModels
{
	[ExportEx]
	internal sealed class VpnEmbargoPageViewModel : PrivacyViewModelBase
	{
		private readonly ITranslationManager _translationManager;
		public List<BreadCrumbItem> BreadCrumbItems { get; }
		public object BreadCrumbProxyViewModel { get; }
		public ICommand GoBackCommand { get; }
		public ICommand OpenLearnMoreLinkCommand { get; }
		public string Description
		{
			get
			{
				// Puts the translated country name into the description format string, then
				// appends the learn-more sentence after a single space.
				return $@"{_translationManager.TranslateFormat("VpnEmbargoPageDescription", CountryIndia)} {LearnMore}";
			}
		}

		private string LearnMore
		{
			get
			{
				return _translationManager.Translate("VpnEmbargoPageLearnMore");
			}
		}

		private string CountryIndia
		{
			get
			{
				return _translationManager.Translate("CountryIndia");

			}
		}

		public VpnEmbargoPageViewModel(
			IVpnViewModel vpnViewModel, 
			INavigationService navigationService, 
			ITelemetryServiceClient telemetryService,
			ITranslationManager translationManager,
			Spotlight.Common.ProductLabel.Interfaces.IProduct product,
			IProductUrlManager productUrl) :
			base(telemetryService, translationManager, product)
		{
			_translationManager = translationManager;
			GoBackCommand = new DelegateCommand(() => navigationService.NavigateTo<PrivacyTilesViewModel>());
			OpenLearnMoreLinkCommand = new DelegateCommand(productUrl.OpenVpnEmbargoIndiaInfo);

			BreadCrumbProxyViewModel = vpnViewModel.ParentViewModel;
			// The first crumb leads back to the parent view only when the main menu style is not
			// Single. The second crumb marks the current page and can never be navigated to.
			BreadCrumbItems = new List<BreadCrumbItem>
			{
				new BreadCrumbItem(null){  CanNavigateTo = Product.MainMenuStyle != Spotlight.Common.ProductLabel.Interfaces.Menu.MainMenuStyle.Single, LocId = "MainMenuPrivacy", ViewKey = vpnViewModel.ParentDefaultViewKey},
				new BreadCrumbItem(null){  CanNavigateTo = false, LocId = "VpnBreadCrumbDashboard"}
			};
		}

		protected override void OnLanguageChanged()
		{
			base.OnLanguageChanged();

			// Description has no backing field, so raising this notification makes bindings read
			// it again in the new language.
			RaisePropertyChanged(nameof(Description));
		}	
	}
}
