/*
 * Animates the Brush of an SvgImage when the nearest ancestor Button is hovered, moving toward a
 * hover or regular icon colour chosen by the Installed flag of TileKind. Before each transition
 * the image's brush is replaced with a clone of its current value, and the new animation runs on
 * that clone. An animation started while another is running therefore continues from the colour
 * shown at that moment. The parent Button is found once, in OnAttached, by walking up the visual
 * tree. If none is found, no hover handlers are attached and the brush never changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Dalrotia.Spotlight.Core.Ui.Svg;
using Microsoft.Xaml.Behaviors;

namespace Dalrotia.Spotlight.Core.Ui.Tiles.Behaviors
{
    internal class AnimatedBrushOnParentButtonHoverBehavior : Behavior<SvgImage>
    {
        public static readonly DependencyProperty TileKindProperty = DependencyProperty.Register(
            nameof(TileKind),
            typeof(TileKind),
            typeof(AnimatedBrushOnParentButtonHoverBehavior),
            new PropertyMetadata(TileKind.Default)
        );

        /// <summary>
        /// The clone last assigned to the image; hover handlers animate this instance, so it must
        /// be set before they run.
        /// </summary>
        private SolidColorBrush _animatedBrush;
        /// <summary>
        /// Kept so OnDetaching can unsubscribe from the same button it subscribed to.
        /// </summary>
        private Button _parentButton;

        public TileKind TileKind
        {
            get => (TileKind)GetValue(TileKindProperty);
            set => SetValue(TileKindProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            // Gives _animatedBrush a value up front; the image's Brush must be a SolidColorBrush
            // or the cast in UpdateCurrentBrush throws.
            AssociatedObject.Brush = UpdateCurrentBrush();

            // The search happens only here, so an image with no Button ancestor at attach time
            // never reacts to hover.
            if (TryFindParent(AssociatedObject, out Button parentButton))
            {
                _parentButton = parentButton;
                _parentButton.MouseEnter += OnMouseEnter;
                _parentButton.MouseLeave += OnMouseLeave;
            }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            
            if (!(_parentButton is null))
            {
                _parentButton.MouseEnter -= OnMouseEnter;
                _parentButton.MouseLeave -= OnMouseLeave;
            }
        }

        /// <summary>
        /// Checks ancestors only, starting at the child's parent, and returns the nearest match; it
        /// returns false when GetParent reaches null at the tree root.
        /// </summary>
        private static bool TryFindParent<T>(DependencyObject child, out T element) where T : DependencyObject
        {
            DependencyObject parentObject = VisualTreeHelper.GetParent(child);
            while (!(parentObject is null))
            {
                if (parentObject is T parent)
                {
                    element = parent;
                    return true;
                }

                parentObject = VisualTreeHelper.GetParent(parentObject);
            }

            element = null;
            return false; 
        }

        private void OnMouseEnter(object sender, MouseEventArgs e)
        {
            // CloneCurrentValue captures any running animation's current colour, so the fresh
            // clone starts from exactly what is on screen.
            AssociatedObject.Brush = UpdateCurrentBrush();

            // No From is set, so the animation begins at the clone's current colour and moves to
            // the hover colour over 200 ms.
            var animation = new ColorAnimation
            {
                To = GetHoverBrushResource(TileKind).Color,
                Duration = TimeSpan.FromMilliseconds(200)
            };

            _animatedBrush.BeginAnimation(
                SolidColorBrush.ColorProperty,
                animation,
                HandoffBehavior.SnapshotAndReplace);
        }

        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            AssociatedObject.Brush = UpdateCurrentBrush();
            
            var animation = new ColorAnimation
            {
                To = GetRegularBrushResource(TileKind).Color,
                Duration = TimeSpan.FromMilliseconds(200)
            };

            _animatedBrush.BeginAnimation(
                SolidColorBrush.ColorProperty,
                animation,
                HandoffBehavior.SnapshotAndReplace);
        }

        private SolidColorBrush UpdateCurrentBrush()
        {
            // Stores and returns the same new clone, so the field and the image's Brush always
            // refer to one object.
            return _animatedBrush = (SolidColorBrush)AssociatedObject.Brush.CloneCurrentValue();
        }

        private SolidColorBrush GetHoverBrushResource(TileKind kind)
        {
            // Installed tiles resolve the same resource name here and in GetRegularBrushResource,
            // so for them hover and leave both end on one colour and the icon does not visibly
            // change.
            var name = kind.HasFlag(TileKind.Installed)
                ? "FeatureTileIconBrush"
                : "FeatureNotInstalledHoverTileIconBrush";
            return FindResource<SolidColorBrush>(name);
        }

        private SolidColorBrush GetRegularBrushResource(TileKind kind)
        {
            var name = kind.HasFlag(TileKind.Installed)
                ? "FeatureTileIconBrush"
                : "FeatureNotInstalledTileIconBrush";
            return FindResource<SolidColorBrush>(name);
        }

        private T FindResource<T>(string name)
        {
            return (T)AssociatedObject.FindResource(name);
        }
    }
}
