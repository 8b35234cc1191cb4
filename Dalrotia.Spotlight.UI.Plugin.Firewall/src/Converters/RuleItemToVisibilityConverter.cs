/*
 * Decides whether an element bound to a firewall rule item is shown by checking if the item's rule
 * action is Block, with Inverse flipping the outcome; ConvertBack throws, so the binding is
 * one-way.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows;
using Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels.Interfaces;
using DryIocAttributes;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Common;

namespace Dalrotia.Spotlight.UI.Plugin.Firewall.Converters
{
    [ExportEx]
    public class RuleItemToVisibilityConverter : IValueConverter
    {
        public bool Inverse { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (targetType != typeof(Visibility))
            {
                throw new InvalidOperationException("The target must be a Visibility");
            }

            if (!(value is IRuleActionContainerBase ruleActionItem))
            {
                return Visibility.Collapsed;
            }

            var isBlockRule = ruleActionItem.RuleActionState?.Value == RuleAction.Block;

            // With Inverse false, a Block rule gives true != false and so Collapsed, while any
            // other action, including a null RuleActionState, gives Visible; with Inverse true the
            // two outcomes swap.
            return isBlockRule != Inverse
                ? Visibility.Collapsed
                : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
