/*
 * Chooses a scan step's title brush from its ScanStepState. Idle and Failed use SubtitleTextBrush,
 * as do null and any unlisted input. Scanning and the three result states use TitleTextBrush.
 * Resources are looked up through Application.Current.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.SmartScan.Steps;

namespace Dalrotia.Spotlight.UI.Views.Pages.SmartScan.Converters;

[ValueConversion(typeof(ScanStepState), typeof(Brush))]
public class ScanStepStateToTitleBrushConverter : ScanStepStateConverterBase
{
    public override object Convert(object value, Type targetType, object? parameter, CultureInfo culture)
    {
        // The target type must be exactly Brush; any other target type throws.
        if (targetType != typeof(Brush))
        {
            throw new InvalidOperationException("The target must be a Brush");
        }

        if (value == null)
        {
            return Application.Current?.FindResource("SubtitleTextBrush");
        }

        if (value is ScanStepState state)
        {
            // Failed is grouped with Idle, so a failed step's title is styled like one that has
            // not started, while a scanning step or a finished step with a result uses the
            // stronger title brush.
            return state switch
            {
                ScanStepState.Idle or ScanStepState.Failed => Application.Current?.FindResource("SubtitleTextBrush"),
                ScanStepState.Scanning or ScanStepState.Well or ScanStepState.Issue or ScanStepState.MajorIssue => Application.Current?.FindResource("TitleTextBrush"),
                _ => Application.Current?.FindResource("SubtitleTextBrush")
            };
        }

        return Application.Current?.FindResource("SubtitleTextBrush");
    }
}
