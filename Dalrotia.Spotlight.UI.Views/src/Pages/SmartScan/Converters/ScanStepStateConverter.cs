/*
 * Maps a ScanStepState to how a scan step circle looks in WPF bindings: fill and shadow brushes
 * (or their colors), a stroke brush, and a diameter. The brush converters look up named resources
 * through Application.Current, so themed brushes appear only once an application exists; until
 * then a transparent brush is returned. All converters share a base whose ConvertBack throws, so
 * bindings that use them must be one-way. Each Convert checks the requested target type first and
 * throws on a mismatch before it reads the value.
 */
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.SmartScan.Steps;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Dalrotia.Spotlight.UI.Views.Pages.SmartScan.Converters
{
    /// <summary>
    ///     Base class for coverters that convert a <see cref="ScanStepState" /> to another type.
    /// </summary>
    public abstract class ScanStepStateConverterBase : IValueConverter
    {
        /// <inheritdoc />
        public abstract object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture);

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A binding that writes from the view back to a ScanStepState fails here; derived
            // classes implement only Convert.
            throw new NotSupportedException();
        }
    }

    /// <summary>
    ///     Converts the circle <see cref="ScanStepState" /> to the correct <see cref="Brush" />.
    /// </summary>
    public class ScanStepStateToCircleFillConverter : ScanStepStateConverterBase
    {
        /// <inheritdoc />
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Accepting Color as well as Brush lets the same converter feed a brush property or a
            // Color property; any other target type throws before the value is read.
            if (targetType != typeof(Brush) && targetType != typeof(Color))
            {
                throw new InvalidOperationException("The target must be a Brush or Color");
            }

            // Transparent is the result for a null value, a missing application, a value that is
            // not a ScanStepState, or a state with no case below.
            var brush = new SolidColorBrush(Colors.Transparent);

            var app = Application.Current;

            // Without Application.Current there is nowhere to look up the brush resources, so the
            // transparent default is returned at once.
            if (value == null || app == null)
            {
                return brush;
            }

            if (value is ScanStepState)
            {
                // Each state maps to a resource key ending in BgBrush; for example, ScanOk
                // resolves GoodStateBgBrush. FindResource throws if the key is missing, and the
                // cast requires the resource to be a SolidColorBrush so that its Color can be read
                // below.
                switch ((ScanStepState)value)
                {
                    case ScanStepState.StandBy:
                        brush = (SolidColorBrush)app.FindResource("StandByStateBgBrush");
                        break;

                    case ScanStepState.Scanning:
                        brush = (SolidColorBrush)app.FindResource("ScanStateBgBrush");
                        break;

                    case ScanStepState.ScanOk:
                        brush = (SolidColorBrush)app.FindResource("GoodStateBgBrush");
                        break;

                    case ScanStepState.ScanWarning:
                        brush = (SolidColorBrush)app.FindResource("WarningStateBgBrush");
                        break;

                    case ScanStepState.ScanBad:
                        brush = (SolidColorBrush)app.FindResource("BadStateBgBrush");
                        break;

                    case ScanStepState.Failed:
                        brush = (SolidColorBrush)app.FindResource("FailedStateBgBrush");
                        break;
                }
            }

            // For a Color target the brush is unwrapped to its color; for example, an unmatched
            // state yields Colors.Transparent.
            if (targetType == typeof(Color))
            {
                return brush.Color;
            }

            return brush;
        }
    }

    /// <summary>
    ///     Converts the circle <see cref="ScanStepState" /> to the correct <see cref="Brush" />.
    /// </summary>
    public class ScanStepStateToCircleShadowConverter : ScanStepStateConverterBase
    {
        /// <inheritdoc />
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Same target rules and fallbacks as the fill converter; only the resource keys
            // differ.
            if (targetType != typeof(Brush) && targetType != typeof(Color))
            {
                throw new InvalidOperationException("The target must be a Brush or Color");
            }

            var brush = new SolidColorBrush(Colors.Transparent);

            var app = Application.Current;

            if (value == null || app == null)
            {
                return brush;
            }

            if (value is ScanStepState)
            {
                // Keys end in ShadowBrush; for example, ScanBad resolves BadStateShadowBrush.
                // Every key must exist as a SolidColorBrush resource, or the lookup or the cast
                // throws.
                switch ((ScanStepState)value)
                {
                    case ScanStepState.StandBy:
                        brush = (SolidColorBrush)app.FindResource("StandByStateShadowBrush");
                        break;

                    case ScanStepState.Scanning:
                        brush = (SolidColorBrush)app.FindResource("ScanStateShadowBrush");
                        break;

                    case ScanStepState.ScanOk:
                        brush = (SolidColorBrush)app.FindResource("GoodStateShadowBrush");
                        break;

                    case ScanStepState.ScanWarning:
                        brush = (SolidColorBrush)app.FindResource("WarningStateShadowBrush");
                        break;

                    case ScanStepState.ScanBad:
                        brush = (SolidColorBrush)app.FindResource("BadStateShadowBrush");
                        break;

                    case ScanStepState.Failed:
                        brush = (SolidColorBrush)app.FindResource("FailedStateShadowBrush");
                        break;
                }
            }

            if (targetType == typeof(Color))
            {
                return brush.Color;
            }

            return brush;
        }
    }

    /// <summary>
    ///     Converts the circle <see cref="ScanStepState" /> to the correct <see cref="Double" /> size.
    /// </summary>
    [ValueConversion(typeof(ScanStepState), typeof(double))]
    public class ScanStepStateToCircleSizeConverter : ScanStepStateConverterBase
    {
        /// <inheritdoc />
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The size is a plain double, so only a double target is accepted.
            if (targetType != typeof(double))
            {
                throw new InvalidOperationException("The target must be a Double");
            }

            // A null state gets the default diameter of 60.
            if (value == null)
            {
                return 60d;
            }

            if (value is ScanStepState)
            {
                // Only Scanning enlarges the circle, to 78 against 60 for every other listed
                // state; unlisted enum values and values that are not a ScanStepState fall through
                // to the 60 below.
                switch ((ScanStepState)value)
                {
                    case ScanStepState.StandBy:
                    case ScanStepState.Failed:
                        return 60d;

                    case ScanStepState.Scanning:
                        return 78d;

                    case ScanStepState.ScanOk:
                    case ScanStepState.ScanWarning:
                    case ScanStepState.ScanBad:
                        return 60d;
                }
            }

            return 60d;
        }
    }

    /// <summary>
    ///     Converts the circle <see cref="ScanStepState" /> to the correct <see cref="Brush" />.
    /// </summary>
    [ValueConversion(typeof(ScanStepState), typeof(Brush))]
    public class ScanStepStateToCircleStrokeConverter : ScanStepStateConverterBase
    {
        /// <inheritdoc />
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unlike the fill and shadow converters, only Brush is accepted here; there is no
            // Color option.
            if (targetType != typeof(Brush))
            {
                throw new InvalidOperationException("The target must be a Brush");
            }

            var app = Application.Current;

            // No application means no resource lookup, so a transparent brush is returned, and
            // this check comes before the null check on the value.
            if (app == null)
            {
                return (new SolidColorBrush(Colors.Transparent));
            }

            // A null value, a value that is not a ScanStepState and an unmatched state all get
            // InfoIconBrush instead of transparent. That resource is returned without a cast, so
            // it need not be a SolidColorBrush.
            if (value == null)
            {
                return app.FindResource("InfoIconBrush");
            }

            if (value is ScanStepState)
            {
                // Each state returns its BorderBrush resource directly; for example, Scanning
                // gives ScanStateBorderBrush. A missing key makes FindResource throw.
                switch ((ScanStepState)value)
                {
                    case ScanStepState.StandBy:
                        return (SolidColorBrush)app.FindResource("StandByStateBorderBrush");

                    case ScanStepState.Scanning:
                        return (SolidColorBrush)app.FindResource("ScanStateBorderBrush");

                    case ScanStepState.ScanOk:
                        return (SolidColorBrush)app.FindResource("GoodStateBorderBrush");

                    case ScanStepState.ScanWarning:
                        return (SolidColorBrush)app.FindResource("WarningStateBorderBrush");

                    case ScanStepState.ScanBad:
                        return (SolidColorBrush)app.FindResource("BadStateBorderBrush");

                    case ScanStepState.Failed:
                        return (SolidColorBrush)app.FindResource("FailedStateBorderBrush");
                }
            }

            return app.FindResource("InfoIconBrush");
        }
    }
}
