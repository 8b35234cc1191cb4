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
        /// Starts at Bright so subscribers get a value at once and the latest override is replayed.
        /// </summary>
        private readonly BehaviorSubject<ColorScheme> _feed = new BehaviorSubject<ColorScheme>(ColorScheme.Bright);

        public ColorSchemeProvider(IColorSchemeSelector schemeSelector)
        {
            // Selector events and test overrides are merged, so the most recent from either source
            // wins. The selector's current scheme is not read on subscription.
            Feed = Observable.FromEventPattern<SharedColorScheme>(schemeSelector, nameof(IColorSchemeSelector.ColorSchemeChanged))
                .Select(x => ToCoreUiColorScheme(x.EventArgs))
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
