/*
 * Turns the licence feed into two boolean properties, and a view model that shows the upgrade
 * prompt or changes its look. GetPrimeModel maps each licence to whether it lacks premium, and to
 * whether it is paid but lacks premium. Both properties read false until the feed emits.
 * GetPrimeViewModel subscribes to these two and also to the menu state and the colour scheme feed,
 * copying each value into a bindable property. All four subscriptions are kept as anchors.
 */
using System;
using System.Windows.Input;
using Dalrotia.Common.Guards;
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.Core.Ui.Licensing;
using Dalrotia.Spotlight.Core.Ui.Resources;
using Dalrotia.Spotlight.Core.Reactive;
using IReactiveProperty = Dalrotia.Spotlight.Core.Reactive.IReactiveProperty<System.Boolean>;
using static System.Reactive.Linq.Observable;

namespace Dalrotia.Spotlight.Core.Ui.MainMenu.GetPrime
{
    internal sealed class GetPrimeModel : IGetPrimeModel
    {
        public GetPrimeModel(
            ILicenseModel licenseModel,
            IGetPrimeCommand getPrimeCommand)
        {
            Command = getPrimeCommand;

            // Both properties project the same feed, so each new licence updates both.
            IsNonPrimeLicenseProperty = licenseModel.LicenseFeed.Select(IsNonPrimeLicense)
                .ToProperty(false);

            IsPaidLicenseProperty = licenseModel.LicenseFeed.Select(IsPaidNonPrimeLicense)
                .ToProperty(false);
        }

        public IReactiveProperty IsPaidLicenseProperty { get; }

        public IReactiveProperty IsNonPrimeLicenseProperty { get; }

        public ICommand Command { get; }

        /// <summary>
        /// A free licence gives true, a paid premium licence gives false, and a paid non-premium
        /// licence gives true. A licence that is neither free, ad-free nor paid gives false.
        /// </summary>
        private static bool IsNonPrimeLicense(ILicense license) => license.IsFree() || license.IsAdFree() || IsPaidNonPrimeLicense(license);

        /// <summary>
        /// A paid licence that is not premium, which gets the less intrusive appearance.
        /// </summary>
        private static bool IsPaidNonPrimeLicense(ILicense license) => license.IsPaid() && !license.IsPrime();
    }

    internal sealed class GetPrimeViewModel : DisposableViewModel, IGetPrimeViewModel
    {
        private Mode _mode;
        private Boolean _isVisible;
        private ColorScheme _colorScheme;
        private Appearance _appearance;

        public GetPrimeViewModel(
            IGetPrimeModel model,
            IMainMenuModel mainMenu,
            IColorSchemeProvider colorSchemeProvider)
        {
            GetPrimeCommand = model.Command;

            // Only MenuState.Small maps to Mode.Small; Collapsed and Normal both give Mode.Normal.
            // A paid non-premium licence switches the prompt to the less intrusive appearance, and
            // every other licence uses the default one.
            AddAnchors(
                model.IsNonPrimeLicenseProperty.Subscribe(x => IsVisible = x),
                model.IsPaidLicenseProperty.Subscribe(
                    isPaidLicense => Appearance = isPaidLicense ? Appearance.LessIntrusive : Appearance.Default),
                mainMenu.StateProperty.Subscribe(state => Mode = state == MenuState.Small ? Mode.Small : Mode.Normal),
                colorSchemeProvider.Feed.Subscribe(c => ColorScheme = c));
        }

        public Mode Mode
        {
            get => _mode;

            set => SetProperty(ref _mode, value);
        }

        public Boolean IsVisible
        {
            get => _isVisible;

            set => SetProperty(ref _isVisible, value);
        }

        public Appearance Appearance
        {
            get => _appearance;

            set => SetProperty(ref _appearance, value);
        }

        public ColorScheme ColorScheme
        {
            get => _colorScheme;

            set => SetProperty(ref _colorScheme, value);
        }

        public ICommand GetPrimeCommand { get; }
    }
}
