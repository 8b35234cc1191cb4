/*
 * Picks the icon brush for a scan step from its ScanStepState, using one application resource key
 * per state. Null, unlisted enum values and non-state inputs all fall back to ScanStepIconBrush.
 * Lookups go through Application.Current, so when there is no current application the result is
 * null.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.SmartScan.Steps;

namespace Dalrotia.Spotlight.UI.Views.Pages.SmartScan.Converters;

[ValueConversion(typeof(ScanStepState), typeof(Brush))]
public class ScanStepStateToIconBrushConverter : ScanStepStateConverterBase
{
    public override object Convert(object value, Type targetType, object? parameter, CultureInfo culture)
    {
        // The target type must be exactly Brush; a binding whose target type is object or
        // SolidColorBrush throws here.
        if (targetType != typeof(Brush))
        {
            throw new InvalidOperationException("The target must be a Brush");
        }

        if (value == null)
        {
           // FindResource throws if a key is missing from the reachable resources, so every key
           // named in this converter must be defined.
           return Application.Current?.FindResource("ScanStepIconBrush");
        }

        if (value is ScanStepState state)
        {
            // Each state has its own key. Well maps to the key spelled Good, and the discard arm
            // covers enum values cast from undefined integers.
            return state switch
            {
                ScanStepState.Idle => Application.Current?.FindResource("ScanStepIconIdleBrush"),
                ScanStepState.Failed => Application.Current?.FindResource("ScanStepIconFailedBrush"),
                ScanStepState.Scanning => Application.Current?.FindResource("ScanStepIconScanningBrush"),
                ScanStepState.Well => Application.Current?.FindResource("ScanStepIconGoodBrush"),
                ScanStepState.Issue => Application.Current?.FindResource("ScanStepIconIssueBrush"),
                ScanStepState.MajorIssue => Application.Current?.FindResource("ScanStepIconMajorIssueBrush"),
                _ => Application.Current?.FindResource("ScanStepIconBrush")
            };
        }

        return Application.Current?.FindResource("ScanStepIconBrush");
    }
}
