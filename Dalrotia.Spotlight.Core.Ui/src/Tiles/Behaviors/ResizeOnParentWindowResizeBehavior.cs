/*
 * Scales an element with its window. The base behavior waits for the element's first Loaded and
 * records the window's actual size. On each window resize it computes a clamped growth ratio and
 * passes it to the subclass. This subclass then sizes the element between From, its size at load,
 * and To, which defaults to From times MaxRatio.
 */
namespace Dalrotia.Spotlight.Core.Ui.Tiles.Behaviors
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using Microsoft.Xaml.Behaviors;

    internal sealed class ResizeOnParentWindowResizeBehavior : ReactOnParentWindowResizeBehaviorBase<FrameworkElement>
    {
        public Size? From { get; set; }

        public Size? To { get; set; }

        protected override void Initialize(FrameworkElement element)
        {
            if (From != null)
            {
                element.Width = From.Value.Width;
                element.Height = From.Value.Height;
            }

            var width = element.Width;
            var height = element.Height;
            From = From ?? new Size(width, height);
            // To is computed from MaxRatio at load; changing MaxRatio later does not move it.
            To = To ?? new Size(width * MaxRatio, height * MaxRatio);
        }

        protected override void OnSizeChanged(double ratio)
        {
            if (!From.HasValue || !To.HasValue)
            {
                return;
            }

            // Never below From, even when a negative RatioCoefficient gives a ratio under 1, and
            // never above To. Example: From 100×40, To 150×60 and ratio 1.125 give 112.5×45.
            var height = Math.Max(From.Value.Height * ratio, From.Value.Height);
            var width = Math.Max(From.Value.Width * ratio, From.Value.Width);

            AssociatedObject.Height = Math.Min(height, To.Value.Height);
            AssociatedObject.Width = Math.Min(width, To.Value.Width);
        }
    }

    internal abstract class ReactOnParentWindowResizeBehaviorBase<T> :
        Behavior<T>
        where T : FrameworkElement
    {
        private double _initialActualWidth;
        private double _initialActualHeight;
        private Window _parentWindow;

        private double _currentRatio = 1;

        public double MinRatio { get; set; } = 1;

        public double MaxRatio { get; set; } = 1.5;

        public double RatioCoefficient { get; set; } = 1;

        protected abstract void OnSizeChanged(double ratio);

        protected abstract void Initialize(T element);

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Loaded += OnLoaded;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            if (_parentWindow != null)
            {
                _parentWindow.SizeChanged -= OnSizeChanged;
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            var element = (T)sender;
            element.Loaded -= OnLoaded;
            var parentWindow = Window.GetWindow(element);

            // Loaded was already detached, so without a window the behavior stays inactive and
            // does not retry.
            if (parentWindow == null)
            {
                return;
            }

            Initialize(element);

            _initialActualWidth = parentWindow.ActualWidth;
            _initialActualHeight = parentWindow.ActualHeight;
            parentWindow.SizeChanged += OnSizeChanged;
            _parentWindow = parentWindow;
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            var window = (Window)sender;

            var hRatio = window.ActualHeight / _initialActualHeight;
            var wRatio = window.ActualWidth / _initialActualWidth;

            // Example: a window loaded at 800×600 and resized to 1200×750 gives 1.25 for height
            // and 1.5 for width. The smaller, 1.25, is kept and then clamped to [MinRatio,
            // MaxRatio], which is [1, 1.5] by default.
            var ratio = Math.Min(hRatio, wRatio);
            ratio = Math.Max(ratio, MinRatio);
            ratio = Math.Min(ratio, MaxRatio);

            // Changes of less than 0.00001 from the last applied ratio are ignored, so repeated
            // resize events with the same clamped ratio do nothing.
            var hasSizeChanged = Math.Abs(ratio - _currentRatio) >= 0.00001;

            if (!hasSizeChanged)
            {
                return;
            }

            _currentRatio = ratio;

            // RatioCoefficient scales only the growth beyond 1: with 0.5, a ratio of 1.25 becomes
            // 1.125. The result is floored at 0.
            var r = RatioCoefficient * (ratio - 1) + 1;
            OnSizeChanged(Math.Max(r, 0));
        }
    }
}
