/*
 * Draws a spinner: the whole control rotates without stopping, and its children sit evenly around
 * a circle of Radius pixels about its center. The constructor starts the spin by animating a
 * RotateTransform from 0 to 360 degrees every second, about the control's midpoint. Child
 * positions are worked out again on Loaded and on SizeChanged.
 */
namespace Dalrotia.Spotlight.UI.Views.UserControls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Animation;

    public partial class Throbber
    {
        public static readonly DependencyProperty RadiusProperty =
            DependencyProperty.Register(nameof(Radius), typeof(int), typeof(Throbber), new PropertyMetadata(0));

        /// <summary>
        /// Radius has no change callback, so a new value only takes effect on the next Loaded or
        /// SizeChanged.
        /// </summary>
        public int Radius
        {
            get => (int)GetValue(RadiusProperty);
            set => SetValue(RadiusProperty, value);
        }

        public Throbber()
        {
            InitializeComponent();
            InitAnimation();
        }

        private void InitAnimation()
        {
            var myDoubleAnimation =
                new DoubleAnimation(0.0, 360.0, new Duration(TimeSpan.FromSeconds(1.0)));

            var rotateTransform1 = new RotateTransform();
            RenderTransform = rotateTransform1;
            RenderTransformOrigin = new Point(0.5, 0.5);
            myDoubleAnimation.RepeatBehavior = RepeatBehavior.Forever;

            rotateTransform1.BeginAnimation(RotateTransform.AngleProperty, myDoubleAnimation);
        }

        private void PlaceElementsEquidistantOnCircle()
        {
            if (Children.Count < 1)
            {
                return;
            }

            // A collapsed control has no actual size to place children against.
            if (Visibility == Visibility.Collapsed)
            {
                return;
            }

            // Eight children give a step of π/4. The first child starts at π/2, the top of the
            // circle, and each next one moves counter-clockwise.
            var angle = 2 * Math.PI / Children.Count;
            var currentAngle = Math.PI / 2;

            // Each child must be a FrameworkElement, or the cast throws.
            foreach (FrameworkElement item in Children)
            {
                var point = CalculateLocation(currentAngle, Radius, item);
                SetLeft(item, point.X);
                SetTop(item, point.Y);
                currentAngle = currentAngle + angle;
            }
        }

        private Point CalculateLocation(double angle, double radius, FrameworkElement element)
        {
            // Subtracting the child's size puts the child's center, not its top-left corner, on
            // the circle. With a width of 100, a child of 10, a radius of 40 and an angle of π/2,
            // the child goes to x 45 and y 5.
            var centerX = (ActualWidth - element.ActualWidth) / 2;
            var centerY = (ActualHeight - element.ActualHeight) / 2;
            var x = centerX + radius * Math.Cos(angle);
            // Sin is subtracted because screen y grows downward.
            var y = centerY - radius * Math.Sin(angle);
            return new Point(x, y);
        }

        private void Canvas_Loaded(object sender, RoutedEventArgs e)
        {
            PlaceElementsEquidistantOnCircle();
        }

        private void Canvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            PlaceElementsEquidistantOnCircle();
        }
    }
}
