using Dalrotia.Spotlight.UI.ViewModels.ViewModels.SmartScanFindings;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Dalrotia.Spotlight.UI.Views.Pages.SmartScan.UserControls
{
    /// <summary>
    ///     A control that displays a checkmark which grows with a bounce (after a startup delay) once the <see cref="ShowCheckmark" /> has been set to true.
    /// </summary>
    public partial class AnimatedCheckmark
    {
        /// <summary>
        ///     A control that displays a checkmark which grows with a bounce (after a startup delay) once the <see cref="ShowCheckmark" /> has been set to true.
        /// </summary>
        public AnimatedCheckmark()
        {
            InitializeComponent();
        }

        /// <summary>
        ///     If true, the controll will play the animation to display the checkmark.
        /// </summary>
        public bool ShowCheckmark
        {
            get { return (bool)GetValue(ShowCheckmarkProperty); }
            set { SetValue(ShowCheckmarkProperty, value); }
        }

        /// <summary>
        ///     Property changed callback for <see cref="ShowCheckmark" />.
        /// </summary>
        private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback is static and shared, so the sender is cast back to the control; any
            // other type is ignored.
            var control = d as AnimatedCheckmark;
            if (control == null)
            {
                return;
            }

            // Only a boolean true starts the storyboard; any other value hides the control again.
            if (e.NewValue is bool && (bool)e.NewValue)
            {
                // The control is made visible before the storyboard begins, so the animation can
                // be seen from its first frame.
                control.Visibility = System.Windows.Visibility.Visible;
                ((System.Windows.Media.Animation.Storyboard)control.FindResource("ShowCheckMark")).Begin();
            }
            else
            {
                // Hidden, not Collapsed, keeps the layout space so the surrounding content does
                // not shift when the checkmark appears.
                control.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        /// <summary>
        ///     The <see cref="ShowCheckmark" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowCheckmarkProperty = DependencyProperty.Register(
            "ShowCheckmark",
            typeof(bool),
            typeof(AnimatedCheckmark),
            new PropertyMetadata(false, PropertyChangedCallback));
    }
}
