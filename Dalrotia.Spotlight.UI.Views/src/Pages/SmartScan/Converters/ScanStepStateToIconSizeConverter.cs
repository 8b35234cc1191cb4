/*
 * Chooses a scan step's icon size in device-independent units from its ScanStepState. Scanning
 * gets 42 and every other state or non-state value gets 36. A null value gets 60.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.SmartScan.Steps;

namespace Dalrotia.Spotlight.UI.Views.Pages.SmartScan.Converters;

[ValueConversion(typeof(ScanStepState), typeof(double))]
public class ScanStepStateToIconSizeConverter : ScanStepStateConverterBase
{
    public override object Convert(object value, Type targetType, object? parameter, CultureInfo culture)
    {
        // The target type must be exactly double, as for a Width or Height binding; any other
        // target type throws.
        if (targetType != typeof(double))
        {
            throw new InvalidOperationException("The target must be a Double");
        }

        if (value == null)
        {
            // A null value is sized at 60, larger than any state's size.
            return 60.0;
        }

        if (value is ScanStepState state)
        {
            // Only Scanning differs, so a step grows from 36 to 42 while it scans and shrinks back
            // when it reaches a result.
            return state switch
            {
                ScanStepState.Idle => 36.0,
                ScanStepState.Failed => 36.0,
                ScanStepState.Scanning => 42.0,
                ScanStepState.Well => 36.0,
                ScanStepState.Issue => 36.0,
                ScanStepState.MajorIssue => 36.0,
                _ => 36.0
            };
        }

        return 36.0;
    }
}
