/*
 * Runs a bound command on a double press, detected through the ClickCount of PreviewMouseDown.
 */
using System.Windows;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace Dalrotia.Spotlight.UI.Views.Behaviors
{
    public sealed class DoubleClickBehavior : Behavior<UIElement>
    {
        public static readonly DependencyProperty DoubleClickCommandProperty =
            DependencyProperty.Register(
                nameof(DoubleClickCommand),
                typeof(ICommand),
                typeof(DoubleClickBehavior),
                new PropertyMetadata(default));

        public ICommand? DoubleClickCommand
        {
            get => (ICommand?)GetValue(DoubleClickCommandProperty);
            set => SetValue(DoubleClickCommandProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            // The tunnelling preview event still arrives when a child element handles the bubbling
            // MouseDown.
            AssociatedObject.PreviewMouseDown += OnPreviewMouseDown;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.PreviewMouseDown -= OnPreviewMouseDown;
            base.OnDetaching();
        }

        private void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only a ClickCount of exactly 2 fires, so a triple press does not run the command a
            // second time. The command gets a null parameter, CanExecute is not checked, and the
            // event is not marked handled.
            if (e.ClickCount == 2)
            {
                DoubleClickCommand?.Execute(null);
            }
        }
    }
}
