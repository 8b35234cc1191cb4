/*
 * Exposes title bar branding state derived from two feeds: the current license and the title bar
 * actions. License updates set the product title text, whether the license is paid, and whether
 * the title may be shown. Action updates set the new-release flag, which hides the product title
 * while it is on. Because IsProductTitleVisible combines both sources, it is re-announced whenever
 * the actions change.
 */
using System;
using System.Reactive;
using Dalrotia.Spotlight.Core.Ui.Licensing;

namespace Dalrotia.Spotlight.Core.Ui.TitleBar.BrandProduct
{
    internal sealed class BrandProductViewModel : Foundation.DisposableViewModel, IBrandProductViewModel
    {
        private bool _isProductTitleVisible;
        private bool _isNewReleaseVisible;
        private string _productTitle;
        private bool _isPro;

        public BrandProductViewModel(
            ILicenseModel license,
            ITitleBarModel titleBarModel)
        {
            AddAnchor(license.LicenseFeed.Subscribe(UpdateLicense));
            AddAnchor(titleBarModel.ActionsProperty.Subscribe(UpdateActions));
        }

        public bool IsPro
        {
            get => _isPro;
            private set => SetProperty(ref _isPro, value);
        }

        public string ProductTitle
        {
            get => _productTitle;
            private set => SetProperty(ref _productTitle, value);
        }

        public bool IsProductTitleVisible
        {
            // The title shows only when enabled and no new-release indicator is displayed.
            get => _isProductTitleVisible && !_isNewReleaseVisible;
            private set => SetProperty(ref _isProductTitleVisible, value);
        }

        public bool IsNewReleaseVisible
        {
            get => _isNewReleaseVisible;
            private set => SetProperty(ref _isNewReleaseVisible, value);
        }

        private void UpdateLicense(ILicense license)
        {
            // Once any license that is not an IFakeLicense arrives, this stays true even if a fake
            // license follows later.
            IsProductTitleVisible = _isProductTitleVisible || !(license is IFakeLicense);
            // Only the license types checked in LicenseCanBeShownInTitleBar get their DisplayText
            // shown; all others give an empty title.
            ProductTitle = LicenseCanBeShownInTitleBar(license) ? license.DisplayText : string.Empty;
            IsPro = license.IsPaid();
        }

        private void UpdateActions(TitleBarActions actions)
        {
            IsNewReleaseVisible = actions.HasFlag(TitleBarActions.NewRelease);
            // The getter of IsProductTitleVisible reads _isNewReleaseVisible, so its change must
            // be raised here explicitly.
            RaisePropertyChanged(nameof(IsProductTitleVisible));
        }

        private static bool LicenseCanBeShownInTitleBar(ILicense license)
        {
            // Returns true if any one of the six license checks matches.
            return license.IsIsec() ||
                   license.IsAos() ||
                   license.IsPrime() ||
                   license.IsTotalSecurity() ||
                   license.IsAvPro() ||
                   license.IsAdFree();
        }
    }
}
