/*
 * Stops a menu radio button from reacting to presses when its bound Item does not allow selection,
 * by marking PreviewMouseDown handled.
 */
using System.Windows;
using System.Windows.Controls;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.MainMenu;
using Microsoft.Xaml.Behaviors;

namespace Dalrotia.Spotlight.UI.Views.Behaviors
{
    internal sealed class CancelMenuItemClickBehavior : Behavior<RadioButton>
    {
        public static readonly DependencyProperty ItemProperty =
            DependencyProperty.Register(
                nameof(Item),
                typeof(IMainMenuItem),
                typeof(CancelMenuItemClickBehavior),
                new PropertyMetadata(null));

        public IMainMenuItem Item
        {
            get => (IMainMenuItem)GetValue(ItemProperty);
            set => SetValue(ItemProperty, value);
        }

        protected override void OnAttached()
        {
            AssociatedObject.PreviewMouseDown += OnClick;
        }

        /// <summary>
        /// The preview event runs before the RadioButton handles the press, so marking it handled
        /// leaves the checked state unchanged.
        /// </summary>
        private void OnClick(object sender, RoutedEventArgs e)
        {
            if (!Item.AllowsSelection)
            {
                e.Handled = true;
            }
        }
    }
}
