/*
 * Switches a title bar label between its Pro and Free text elements by animating their opacities
 * whenever IsPro changes. A change to Pro happens instantly if the control is not visible or its
 * visibility changed within the last five seconds. Otherwise it plays the ChangeText storyboard
 * from the control's resources. A change away from Pro fades Free in and Pro out. _timeVisChanged,
 * set by the visibility handler, is the state that decides between the instant switch and the
 * animated one.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace Dalrotia.Spotlight.Core.Ui.TitleBar.BrandProduct
{
    /// <summary>
    /// Interaction logic for AnimatedProFree.xaml
    /// </summary>
    public partial class AnimatedProFree
    {
        public static readonly DependencyProperty IsProProperty =
            DependencyProperty.Register(nameof(IsPro), typeof(bool), typeof(AnimatedProFree), new PropertyMetadata(false, IsProChanged));

        public static readonly DependencyProperty ProductTitleProperty =
            DependencyProperty.Register(nameof(ProductTitle), typeof(string), typeof(AnimatedProFree), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Starts at MaxValue so the recent-change test counts as true until visibility first
        /// changes, making early switches to Pro instant.
        /// </summary>
        private DateTime _timeVisChanged = DateTime.MaxValue;

        public AnimatedProFree()
        {
            InitializeComponent();
        }

        public bool IsPro
        {
            get => (bool)GetValue(IsProProperty);
            set => SetValue(IsProProperty, value);
        }

        public string ProductTitle
        {
            get => (string)GetValue(ProductTitleProperty);
            set => SetValue(ProductTitleProperty, value);
        }

        private static void IsProChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var animatedProFreeControl = d as AnimatedProFree;

            if (animatedProFreeControl is null)
            {
                return;
            }

            if (e.NewValue is bool boolValue && boolValue)
            {
                // Example: if visibility changed three seconds ago the switch is instant; if it
                // changed seven seconds ago and the control is visible, ChangeText plays.
                if (animatedProFreeControl.Visibility != Visibility.Visible ||
                    animatedProFreeControl._timeVisChanged > DateTime.Now - TimeSpan.FromSeconds(5))
                {
                    var animColorFromPro = new DoubleAnimation { From = 1, To = 0 };
                    // A zero duration applies the end values at once, and the storyboard's default
                    // HoldEnd fill keeps them in place.
                    animColorFromPro.Duration = new Duration(TimeSpan.Zero);
                    Storyboard.SetTarget(animColorFromPro, animatedProFreeControl.TxtFree);
                    var animColorToPro = new DoubleAnimation { From = 0, To = 1 };
                    animColorToPro.Duration = new Duration(TimeSpan.Zero);

                    Storyboard.SetTarget(animColorToPro, animatedProFreeControl.TxtPro);
                    Storyboard.SetTargetProperty(animColorFromPro, new PropertyPath(OpacityProperty));
                    Storyboard.SetTargetProperty(animColorToPro, new PropertyPath(OpacityProperty));

                    var sb = new Storyboard { Children = { animColorFromPro, animColorToPro } };
                    sb.Begin();
                }
                else
                {
                    var animatedStoryboard = (Storyboard)animatedProFreeControl.FindResource("ChangeText");
                    animatedStoryboard.Begin();
                }
            }
            else
            {
                // No Duration is set, so these animations use the default length of one second.
                var animColorFromPro = new DoubleAnimation { From = 1, To = 0 };
                Storyboard.SetTarget(animColorFromPro, animatedProFreeControl.TxtPro);

                var animColorToPro = new DoubleAnimation { From = 0, To = 1 };
                Storyboard.SetTarget(animColorToPro, animatedProFreeControl.TxtFree);

                Storyboard.SetTargetProperty(animColorFromPro, new PropertyPath(OpacityProperty));
                Storyboard.SetTargetProperty(animColorToPro, new PropertyPath(OpacityProperty));

                var sb = new Storyboard { Children = { animColorFromPro, animColorToPro } };
                sb.Begin();
            }
        }

        /// <summary>
        /// Records when visibility last changed, for the five-second test in IsProChanged.
        /// </summary>
        private void AnimatedProFree_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            _timeVisChanged = DateTime.Now;
        }
    }
}
