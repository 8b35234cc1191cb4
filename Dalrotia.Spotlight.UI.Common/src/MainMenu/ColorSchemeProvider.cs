using Dalrotia.Spotlight.Core.Ui.Resources;
using Dalrotia.Spotlight.UI.Resources.ColorScheme;
using DryIocAttributes;
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using SharedColorScheme = Dalrotia.Spotlight.Common.ProductLabel.Base.ColorScheme;

namespace Dalrotia.Spotlight.UI.Common.MainMenu
{
    [ExportEx(typeof(IColorSchemeProvider), IfAlreadyExported.AppendNotKeyed)]
    internal sealed class ColorSchemeProvider : IColorSchemeProvider, IFakeColorSchemeProvider, IDisposable
    {
        /// <summary>
        /// Replays the latest override, if any, to each new subscriber.
        /// </summary>
        private readonly ReplaySubject<ColorScheme> _feed = new ReplaySubject<ColorScheme>(1);

        public ColorSchemeProvider(IColorSchemeSelector schemeSelector)
        {
            // Selector events and test overrides are merged, so the most recent from either source
            // wins. Each subscriber first gets the selector's current scheme, read on subscription.
            Feed = Observable.Defer(() => Observable.FromEventPattern<SharedColorScheme>(schemeSelector, nameof(IColorSchemeSelector.ColorSchemeChanged))
                .Select(x => ToCoreUiColorScheme(x.EventArgs))
                .StartWith(ToCoreUiColorScheme(schemeSelector.ActiveColorScheme)))
                .Merge(_feed);
        }

        public IObservable<ColorScheme> Feed { get; }

        public void UpdateSchema(ColorScheme scheme)
            => _feed.OnNext(scheme);

        /// <summary>
        /// After disposal, UpdateSchema throws ObjectDisposedException.
        /// </summary>
        public void Dispose() => _feed.Dispose();

        private static ColorScheme ToCoreUiColorScheme(SharedColorScheme scheme)
        {
            switch (scheme)
            {
                case SharedColorScheme.Bright:
                    return ColorScheme.Bright;
                case SharedColorScheme.Dark:
                    return ColorScheme.Dark;
                default:
                    // Throwing inside Select ends the feed with OnError for that subscriber.
                    throw new ArgumentException($"Color scheme has unexpected value", nameof(scheme));
            }
        }
    }
}
