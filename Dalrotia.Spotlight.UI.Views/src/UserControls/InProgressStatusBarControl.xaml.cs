/*
 * Status bar control with a title and a link-style button, whose text and command come from three
 * dependency properties. The constructor sets the inner content's DataContext to the control
 * itself, so the XAML binds to these properties by name while the control keeps the DataContext it
 * inherits from its host.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Dalrotia.Spotlight.UI.Views.UserControls
{
    public partial class InProgressStatusBarControl : UserControl
    {
        /// <summary>
        /// Registered without metadata, so Title, LinkButtonText and LinkButtonCommand stay null
        /// until set or bound.
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register(nameof(Title), typeof(string), typeof(InProgressStatusBarControl));

        public static readonly DependencyProperty LinkButtonTextProperty =
            DependencyProperty.Register(nameof(LinkButtonText), typeof(string), typeof(InProgressStatusBarControl));

        public static readonly DependencyProperty LinkButtonCommandProperty =
            DependencyProperty.Register(nameof(LinkButtonCommand), typeof(ICommand), typeof(InProgressStatusBarControl));

        public InProgressStatusBarControl()
        {
            // Must run first because InitializeComponent assigns Content, and the cast below
            // requires the XAML root to be a FrameworkElement.
            InitializeComponent();
            ((FrameworkElement)Content).DataContext = this;
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public string LinkButtonText
        {
            get => (string)GetValue(LinkButtonTextProperty);
            set => SetValue(LinkButtonTextProperty, value);
        }

        public ICommand LinkButtonCommand
        {
            get => (ICommand)GetValue(LinkButtonCommandProperty);
            set => SetValue(LinkButtonCommandProperty, value);
        }
    }
}
