/*
 * Shows the report after restoring quarantine items: it sums the counts restored to source and
 * restored to default into one line and gives a separate line for failures. RestoreResult and
 * Items are set from outside, and OnShowView raises every property so the bound texts read the new
 * values. The details command passes the same result and list to the details page before
 * activating it. The OK command clears both and returns to the quarantine list through the shared
 * proxy.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu;
using Dalrotia.Spotlight.UI.Common.Extensions;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.Shared;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Quarantine;
using Dalrotia.Spotlight.UI.Resources;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using DryIocAttributes;
using System.ComponentModel.Composition;
using Dalrotia.Spotlight.Core.Ui.Resources;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Services;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Security;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Response;
using Serilog;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Quarantine
{
    /// <summary>
    /// The view and view model is used to display the result of restoring quarantine items and its options (details, ok)
    /// </summary>
    [Export]
    public class QuarantineDoneViewModel : SecurityViewModelBase
    {
        /// <summary>
        /// Shared navigation proxy for the quarantine pages; every page switch here goes through it
        /// and does nothing when it is null.
        /// </summary>
        private readonly QuarantineProxyViewModel _quarantineProxyViewModel;

        public ICommand OkCommand => GetCommand("OkCommand", () =>
        {
            // Drops the result and items so a later show cannot display stale counts.
            RestoreResult = null;
            Items = null;
            _quarantineProxyViewModel?.SetActivePage<QuarantineListViewModel>();
        });

        public List<BreadCrumbItem> BreadCrumbItems { get; private set; }

        /// <summary>
        /// The breadcrumb control is bound to the proxy's parent view model, taken once in
        /// InitBreadCrumbNavigation.
        /// </summary>
        public object BreadCrumbProxyViewModel { get; private set; }

        public RestoreResultArgs RestoreResult { get; set; }
        public List<RestoredQuarantineItem> Items { get; set; }

        /// <summary>
        /// These counters read RestoreResult directly and throw while it is null, so the bound
        /// texts must not be evaluated before a result is assigned.
        /// </summary>
        public int CountRestoredToSource => RestoreResult.RestoredToSource;
        public int CountRestoredToDefault => RestoreResult.RestoredToDefault;

        public int CountRestoreFailed => RestoreResult.RestoreFailed;

        public string RestoredText
        {
            get
            {
                // Example: 1 to source and 0 to default gives the singular text; 4 in total gives
                // the plural text formatted with 4; 0 gives an empty string.
                var count = CountRestoredToSource + CountRestoredToDefault;
                if (count > 0)
                {
                    return count == 1
                        ? Translation.Translate("AvQuarantineRestoredItems1")
                        : string.Format(Translation.Translate("AvQuarantineRestoredItemsMore"), count);
                }

                return string.Empty;
            }
        }

        public string RestoreFailedText
        {
            get
            {
                // Failures are reported on their own line: 1 gives the singular text, 3 gives the
                // plural text formatted with 3, and 0 leaves it empty.
                if (CountRestoreFailed > 0)
                {
                    return CountRestoreFailed == 1
                        ? Translation.Translate("AvQuarantineRestoreFailed1")
                        : string.Format(Translation.Translate("AvQuarantineRestoreFailedMore"), CountRestoreFailed);
                }

                return string.Empty;
            }
        }

        public ICommand DetailsCommand => GetCommand("DetailsCommand", () =>
        {
            // The details page receives the same result object and list reference, and they must
            // be assigned before SetActivePage because its OnShowView builds its view from Items.
            var proxy = GetViewModel<QuarantineDoneDetailsViewModel>();
            proxy.RestoreResult = RestoreResult;
            proxy.Items = Items;

            _quarantineProxyViewModel?.SetActivePage<QuarantineDoneDetailsViewModel>();
        });

        public QuarantineDoneViewModel(ITelemetryServiceClient telemetryService, ITranslationManager translationManager, QuarantineProxyViewModel quarantineProxyViewModel, IProduct product)
            :base(telemetryService, translationManager, product)
        {
            _quarantineProxyViewModel = quarantineProxyViewModel;
            InitBreadCrumbNavigation();
        }

        private void InitBreadCrumbNavigation()
        {
            // Captured once at construction, so a later change of the proxy's parent is not
            // reflected.
            BreadCrumbProxyViewModel = _quarantineProxyViewModel?.ParentViewModel;

            BreadCrumbItems = new List<BreadCrumbItem>
            {
                new BreadCrumbItem(null)
                {
                    // The Security crumb can be clicked only when the main menu style is not
                    // MenuV2; the last crumb is the current page and cannot be clicked.
                    CanNavigateTo = Product.MainMenuStyle != MainMenuStyle.MenuV2,
                    LocId = "MainMenuSecurity",
                    ViewKey = _quarantineProxyViewModel?.ParentDefaultViewKey
                },
                new BreadCrumbItem(null)
                {
                    CanNavigateTo = true,
                    LocId = "AvQuarantineListTitle",
                    ViewKey = "QuarantineList",
                    ProxyVm = _quarantineProxyViewModel
                },
                new BreadCrumbItem(null)
                {
                    CanNavigateTo = false,
                    LocId = "AvQuarantineReport"
                }
            };

        }
        public override void OnShowView(object previousViewModel)
        {
            // RestoreResult and Items are plain properties with no change notification, so all
            // properties are raised on each show to refresh the counts and texts.
            RaiseAllPropertiesChanged();
            DetailsCommand.UpdateCommand();
            base.OnShowView(previousViewModel);
        }
    }
}
