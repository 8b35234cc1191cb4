/*
 * Keeps the dashboard's traffic labels and their colours in step with the VPN model's traffic
 * feed. Each traffic value is re-emitted whenever the language changes, wrapped in VpnTraffic and
 * passed to Apply. Apply rewrites both texts and switches both brushes to the warning brush while
 * the limit is reached.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows.Media;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.Core.Ui.Resources;
using Dalrotia.Spotlight.UI.Plugin.Vpn.Models;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Vpn.ViewModels.Dashboard
{
    [ExportEx(typeof(ITrafficViewModel))]
    internal class TrafficViewModel : DisposableViewModel, ITrafficViewModel
    {
        private readonly IAppResources _appResources;
        private readonly ITranslator _translator;
        /// <summary>
        /// Nullable so that the first Apply always differs from it and sets both brushes. After
        /// that, brushes are looked up again only when the limit flag flips.
        /// </summary>
        private bool? _isLimitReached;
        private string _usedText;
        private string _limitText;
        private SolidColorBrush _usedTextForeground;
        private SolidColorBrush _limitTextForeground;

        public TrafficViewModel(IVpnModel vpnModel, IAppResources appResources, ITranslator translator)
        {
            _appResources = appResources;
            _translator = translator;
            var languageChange = _translator.LanguageChangeFeed.StartWith(Unit.Default);

            // CombineLatest emits only once the traffic feed has produced a value, so StartWith
            // shows the default traffic until then.
            AddAnchor(vpnModel.TrafficFeed
                .CombineLatest(languageChange, (traffic, _) => traffic)
                .Select(data => new VpnTraffic(data))
                .StartWith(VpnTraffic.Default())
                .Subscribe(Apply));
        }

        public string UsedText
        {
            get => _usedText;
            set => SetProperty(ref _usedText, value);
        }

        public string LimitText
        {
            get => _limitText;
            set => SetProperty(ref _limitText, value);
        }

        public SolidColorBrush UsedTextForeground
        {
            get => _usedTextForeground;
            set => SetProperty(ref _usedTextForeground, value);
        }

        public SolidColorBrush LimitTextForeground
        {
            get => _limitTextForeground;
            set => SetProperty(ref _limitTextForeground, value);
        }

        private void Apply(VpnTraffic traffic)
        {
            // The -3 alignment pads the number with spaces to at least three characters, so 5
            // becomes "5  ". Longer numbers are not cut.
            UsedText = _translator.TranslateFormat("VpnDashboardMbConsumed", $"{traffic.UsedMegabytes,-3}");
            LimitText = _translator.TranslateFormat("VpnDashboardMbAvailable", traffic.LimitMegabytes);

            // Texts are always rewritten so that language changes apply, but brushes are kept
            // while the limit flag is unchanged.
            if (_isLimitReached == traffic.IsLimitReached)
            {
                return;
            }

            _isLimitReached = traffic.IsLimitReached;
            UsedTextForeground = GetBrush(traffic.IsLimitReached ? "WarningStateBgBrush" : "TitleTextBrush");
            LimitTextForeground = GetBrush(traffic.IsLimitReached ? "WarningStateBgBrush" : "SubtitleTextBrush");
        }

        private SolidColorBrush GetBrush(string name) => _appResources.TryFindOrDefault<SolidColorBrush>(name);
    }
}
