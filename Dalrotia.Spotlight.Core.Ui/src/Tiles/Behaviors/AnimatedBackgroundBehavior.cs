/*
 * Animates a Button's background colour between a regular and a hover brush, both looked up from
 * resources by the Installed flag of TileKind. On mouse enter it puts one private SolidColorBrush
 * in place of the button's Background and animates it toward the hover colour. On mouse leave it
 * animates the same brush back toward the regular colour. When that leave animation completes,
 * Background is again bound as a dynamic resource reference. One ColorAnimation instance serves
 * both directions, so its Completed handler is attached only for the leave run and removed on
 * enter.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Xaml.Behaviors;

namespace Dalrotia.Spotlight.Core.Ui.Tiles.Behaviors
{
    internal class AnimatedBackgroundBehavior : Behavior<Button>
    {
        public static readonly DependencyProperty TileKindProperty = DependencyProperty.Register(
            nameof(TileKind),
            typeof(TileKind),
            typeof(AnimatedBackgroundBehavior),
            new PropertyMetadata(TileKind.Default)
        );

        /// <summary>
        /// Reused for both directions; From and To are rewritten before every start, so its values
        /// reflect only the last transition begun.
        /// </summary>
        private readonly ColorAnimation _hoverAnimation = new ColorAnimation
        {
            Duration = new Duration(TimeSpan.FromMilliseconds(200))
        };

        /// <summary>
        /// Assigned as Background while hovering and kept afterwards, so the leave animation keeps
        /// running on the same brush that the enter animation used.
        /// </summary>
        private readonly SolidColorBrush _animatedBrush = new SolidColorBrush();

        public TileKind TileKind
        {
            get => (TileKind)GetValue(TileKindProperty);
            set => SetValue(TileKindProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.MouseEnter += OnMouseEnter;
            AssociatedObject.MouseLeave += OnMouseLeave;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.MouseEnter -= OnMouseEnter;
            AssociatedObject.MouseLeave -= OnMouseLeave;
        }

        private void OnMouseEnter(object sender, MouseEventArgs e)
        {
            // The button's Background must be a SolidColorBrush here, or the cast in
            // GetCurrentBackgroundBrush throws.
            var initial = GetCurrentBackgroundBrush().Color;

            // Seeds the brush with the colour now shown, so swapping it in below causes no visible
            // jump before the animation starts.
            _animatedBrush.Color = initial;

            _hoverAnimation.From = initial;
            _hoverAnimation.To = GetHoverBackgroundBrushResource(TileKind).Color;
            // If the handler from a previous leave were still attached, this hover animation
            // finishing would reset the background to the regular resource while the pointer is
            // still over the tile.
            _hoverAnimation.Completed -= OnColorChangeCompleted;

            AssociatedObject.Background = _animatedBrush;

            // SnapshotAndReplace drops any leave animation still running on the brush, and the
            // explicit From continues from the colour read above.
            _animatedBrush.BeginAnimation(
                SolidColorBrush.ColorProperty,
                _hoverAnimation,
                HandoffBehavior.SnapshotAndReplace);
        }

        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            _hoverAnimation.From = GetCurrentBackgroundBrush().Color;
            _hoverAnimation.To = GetRegularBackgroundBrushResource(TileKind).Color;
            // Attached only here, so the resource reference is restored only after a leave
            // transition ends.
            _hoverAnimation.Completed += OnColorChangeCompleted;

            _animatedBrush.BeginAnimation(
                SolidColorBrush.ColorProperty,
                _hoverAnimation,
                HandoffBehavior.SnapshotAndReplace);
        }

        private void OnColorChangeCompleted(object s, EventArgs a)
        {
            // The handler is one-shot; detaching it keeps a later enter animation on the shared
            // timeline from triggering it.
            _hoverAnimation.Completed -= OnColorChangeCompleted;
            // AssociatedObject is null once the behavior is detached, which the null-conditional
            // call allows for.
            AssociatedObject?.SetResourceReference(Control.BackgroundProperty, GetRegularBackgroundResourceName(TileKind));
        }

        private SolidColorBrush GetCurrentBackgroundBrush()
        {
            return (SolidColorBrush)AssociatedObject.Background;
        }

        private SolidColorBrush GetHoverBackgroundBrushResource(TileKind kind)
        {
            // Tiles with the Installed flag use one hover brush and all other kinds use the other.
            var name = kind.HasFlag(TileKind.Installed)
                ? "FeatureTileHoverBackground"
                : "FeatureNotInstalledTileHoverBackground";
            return FindResource<SolidColorBrush>(name);
        }

        private SolidColorBrush GetRegularBackgroundBrushResource(TileKind kind)
        {
            return FindResource<SolidColorBrush>(GetRegularBackgroundResourceName(kind));
        }

        private static string GetRegularBackgroundResourceName(TileKind kind)
        {
            return kind.HasFlag(TileKind.Installed)
                ? "FeatureTileBackground"
                : "FeatureNotInstalledTileBackground";
        }

        private T FindResource<T>(string name)
        {
            return (T)AssociatedObject.FindResource(name);
        }
    }
}
