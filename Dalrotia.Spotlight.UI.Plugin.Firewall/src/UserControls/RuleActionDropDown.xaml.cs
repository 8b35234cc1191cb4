/*
 * Combo box for choosing a rule action. It exposes a bindable command and a command parameter
 * through WPF dependency properties so XAML can bind them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Common;

namespace Dalrotia.Spotlight.UI.Plugin.Firewall.UserControls
{
    public partial class RuleActionDropDown : ComboBox
    {
        /// <summary>
        /// Registered with no metadata, so the default value is null and no change callback runs.
        /// </summary>
        public static readonly DependencyProperty SelectedItemUpdatedCommandProperty =
            DependencyProperty.Register(nameof(SelectedItemUpdatedCommand), typeof(ICommand),
                typeof(RuleActionDropDown)
            );

        public static readonly DependencyProperty SelectedItemUpdatedCommandParameterProperty =
            DependencyProperty.Register(nameof(SelectedItemUpdatedCommandParameter), typeof(object),
                typeof(RuleActionDropDown)
            );

        public RuleActionDropDown()
        {
            InitializeComponent();
        }

        public ICommand SelectedItemUpdatedCommand
        {
            get => (ICommand) GetValue(SelectedItemUpdatedCommandProperty);
            set => SetValue(SelectedItemUpdatedCommandProperty, value);
        }

        public object SelectedItemUpdatedCommandParameter
        {
            get => GetValue(SelectedItemUpdatedCommandParameterProperty);
            set => SetValue(SelectedItemUpdatedCommandParameterProperty, value);
        }

        /// <summary>
        /// Only Allow and Block are offered; BlockOnce is not selectable. A new array is returned
        /// on every read.
        /// </summary>
        public RuleAction[] SelectableActions => new[] { RuleAction.Allow, RuleAction.Block };
    }
}
