/*
 * Multi-value converter that yields a bool from a workflow state and three bool flags given in a
 * fixed order. It returns true only when the state is none of Failed, UpToDate, Updating or Queued
 * and all three flags are false. If any input is unset it passes UnsetValue through. A non-bool
 * target type or a badly shaped input throws, and ConvertBack is not supported.
 */
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;
using ServiceStack;
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.Converters
{
    public class AppSelectionEnableConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (targetType != typeof(bool))
            {
                throw new ArgumentException($"Only bool type is allowed as nameof{targetType}");
            }

            // UnsetValue shows up while a source binding has not resolved. Returning it lets WPF
            // use its fallback instead of throwing in Deconstruct.
            if (values.Any(x => x == DependencyProperty.UnsetValue))
            {
                return DependencyProperty.UnsetValue;
            }

            var (appWorkflowState, isFixRequired, isFixing, isReadyForUpdate) = Deconstruct(values);

            if (appWorkflowState == AppWorkflowState.Failed
             || appWorkflowState == AppWorkflowState.UpToDate
             || appWorkflowState == AppWorkflowState.Updating
             || appWorkflowState == AppWorkflowState.Queued)
            {
                return false;
            }

            // For example, a state outside the four listed with (false, false, false) gives true,
            // while any single true flag gives false.
            if (isFixRequired || isFixing || isReadyForUpdate)
            {
                return false;
            }

            return true;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Requires exactly four values: the state, then fix-required, fixing and ready-for-update.
        /// A null or wrongly typed entry fails the match and throws, with the received values in
        /// the message.
        /// </summary>
        private static (AppWorkflowState, bool, bool, bool) Deconstruct(object[] values)
        {
            if (values.Length == 4 &&
                values[0] is AppWorkflowState appWorkflowState &&
                values[1] is bool isFixRequired &&
                values[2] is bool isFixing &&
                values[3] is bool isReadyForUpdate)
            {
                return (appWorkflowState, isFixRequired, isFixing, isReadyForUpdate);
            }

            var valuesString = values.Select(v => $@"{v}, ").Join();

            throw new ArgumentException($"Values should be of types: AppWorkflowState, bool, bool, bool, but were: {valuesString}");
        }
    }
}
