/*
 * On each content change, captures the main presenter into a frozen image brush, paints it onto a
 * template shape, and animates the new content in while that snapshot fades or slides away.
 * OnApplyTemplate must find the three PART_ elements first; without them, with AnimationType None,
 * or with a zero size, the content simply changes. Each animation also samples the frame rate:
 * CompositionTarget.Rendering counts frames, and a one-shot thread-pool timer due after Duration
 * compares the count with MinFps times Duration. A shortfall sets a static flag that turns
 * animations off for every instance. Separately, keyboard focus is passed into newly added content
 * once it loads.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Dalrotia.Common.Guards;
using Dalrotia.Spotlight.Common.Utils;

namespace Dalrotia.Spotlight.Core.Ui.Animations
{
    /// <summary>
    /// Implements IDisposable so an owner can drop the frame-rate timer and the per-frame handler
    /// before the control unloads.
    /// </summary>
    internal sealed class AnimatedContentControl : ContentControl, IDisposable
    {
        /// <summary>
        /// None, the default, turns the transition off; Translate and Fade are the two kinds
        /// PlayAnimation plays.
        /// </summary>
        public static readonly DependencyProperty AnimationTypeProperty =
            DependencyProperty.Register("AnimationType", typeof(AnimationType), typeof(AnimatedContentControl),
                new PropertyMetadata(AnimationType.None));

        /// <summary>
        /// Length of every transition in seconds; it also sets how long the frame rate is sampled,
        /// so 0.5 gives a 500 ms sample.
        /// </summary>
        public static readonly DependencyProperty DurationProperty =
            DependencyProperty.Register("Duration", typeof(double), typeof(AnimatedContentControl),
                new PropertyMetadata(0.5));

        /// <summary>
        /// Used only as a switch: any value not nearly zero turns on a quadratic ease for the
        /// opacity animations, and its size has no further effect.
        /// </summary>
        public static readonly DependencyProperty EasingAmplitudeProperty =
            DependencyProperty.Register("EasingAmplitude", typeof(double), typeof(AnimatedContentControl),
                new PropertyMetadata(0.0));

        /// <summary>
        /// Chooses the axis and sign of the Translate slide; Up brings new content in from below
        /// and pushes the snapshot out through the top.
        /// </summary>
        public static readonly DependencyProperty TransitionDirectionProperty =
            DependencyProperty.Register("TransitionDirection", typeof(Direction), typeof(AnimatedContentControl),
                new PropertyMetadata(Direction.Up));

        /// <summary>
        /// Minimum frames per second; CheckFps scales it by the duration before comparing.
        /// </summary>
        private const int MinFps = 17;
        /// <summary>
        /// Static, so one slow sample disables animations in every instance; nothing in this class
        /// sets it back to false.
        /// </summary>
        private static bool _animationDisabled;
        /// <summary>
        /// True while a frame-rate sample is in progress; once it is cleared, the next Rendering
        /// callback detaches the handler.
        /// </summary>
        private bool _checkFps;
        /// <summary>
        /// Set on the first counted frame so the one-shot timer is created only once per sample.
        /// </summary>
        private bool _fpsTrackingRunning;
        private int _frameCount;
        /// <summary>
        /// Tracks whether CompositionTarget_Rendering is attached, so it is never added twice or
        /// removed when absent.
        /// </summary>
        private bool _initializedFpsMeasuring;
        private System.Threading.Timer _timer;

        private ContentPresenter _mMainContent;
        private Shape _mPaintArea;
        private Shape _mPaintAreaAbove;
        /// <summary>
        /// Copy of Duration taken on the dispatcher, because CheckFps runs on a thread-pool timer
        /// thread and cannot read the dependency property.
        /// </summary>
        private double _animationDuration = 0.5;

        static AnimatedContentControl()
        {
            // Points the default style lookup at this type, so its theme template supplies the
            // PART_ elements looked up in OnApplyTemplate.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AnimatedContentControl),
                new FrameworkPropertyMetadata(typeof(AnimatedContentControl)));
        }

        public AnimatedContentControl()
        {
            // The control itself never takes keyboard focus; HandleFocus passes focus into the
            // content instead.
            Focusable = false;
            // Removes the per-frame handler on unload, since the static Rendering event would
            // otherwise keep a reference to this control.
            Unloaded += (s, e) => DetachRendering();
        }

        public AnimationType AnimationType
        {
            get => (AnimationType) GetValue(AnimationTypeProperty);
            set => SetValue(AnimationTypeProperty, value);
        }

        public double Duration
        {
            get => (double) GetValue(DurationProperty);
            set => SetValue(DurationProperty, value);
        }

        public double EasingAmplitude
        {
            get => (double) GetValue(EasingAmplitudeProperty);
            set => SetValue(EasingAmplitudeProperty, value);
        }

        public Direction TransitionDirection
        {
            get => (Direction) GetValue(TransitionDirectionProperty);
            set => SetValue(TransitionDirectionProperty, value);
        }

        public override void OnApplyTemplate()
        {
            // The as casts leave a field null when a part is missing or has another type, and
            // OnContentChanged then skips animation.
            _mPaintArea = Template.FindName("PART_PaintArea", this) as Shape;
            _mPaintAreaAbove = Template.FindName("PART_PaintAreaAbove", this) as Shape;
            _mMainContent = Template.FindName("PART_MainContent", this) as ContentPresenter;
            base.OnApplyTemplate();
        }

        public void Dispose()
        {
            _timer?.Dispose();
            DetachRendering();
        }

        private void DetachRendering()
        {
            if (_initializedFpsMeasuring)
            {
                _initializedFpsMeasuring = false;
                CompositionTarget.Rendering -= CompositionTarget_Rendering;
            }
        }

        protected override void OnContentChanged(object oldContent, object newContent)
        {
            // Focus handling runs on every content change, even when no animation plays.
            HandleFocus(newContent);
            // All three parts, a type other than None, animations still enabled and a positive
            // size are required; the size also sets the snapshot bitmap's dimensions.
            if (_mPaintArea != null && _mMainContent != null && _mPaintAreaAbove != null &&
                AnimationType != AnimationType.None && !_animationDisabled && ActualWidth > 0 && ActualHeight > 0)
            {
                // Snapshot of the main presenter as it renders at this moment, taken before the
                // base handler runs; both shapes share this one frozen brush.
                var noFlickerBrush = CreateBrushFromVisual(_mMainContent);

                _mPaintArea.Fill = noFlickerBrush;
                // Clears any TranslateTransform left by an earlier Translate, so the snapshot
                // starts exactly where the content sits.
                _mPaintArea.RenderTransform = null;
                // Both shapes start hidden; Fade or Translate shows only the lower one, while the
                // upper one just receives the brush here.
                _mPaintArea.Visibility = Visibility.Hidden;
                _mPaintArea.Opacity = 1;
                _mPaintAreaAbove.Fill = noFlickerBrush;
                _mPaintAreaAbove.Visibility = Visibility.Hidden;
                PlayAnimation();
            }

            base.OnContentChanged(oldContent, newContent);
        }

        protected override void OnVisualChildrenChanged(DependencyObject visualAdded, DependencyObject visualRemoved)
        {
            // visualAdded is null when a child is only removed, and HandleFocus returns early for
            // anything that is not a FrameworkElement.
            HandleFocus(visualAdded);
            base.OnVisualChildrenChanged(visualAdded, visualRemoved);
        }

        private void HandleFocus(object newContent)
        {
            if (!(newContent is FrameworkElement newContentElement))
            {
                return;
            }

            var focusScopeOfMenubar = FocusManager.GetFocusScope(this);
            var currentElementsInputScope =
                Keyboard.FocusedElement is DependencyObject currentElement
                    ? FocusManager.GetFocusScope(currentElement)
                    : null;

            // Focus moves when the focused element's scope is not flagged as a focus scope, or
            // when it is this control's own scope; with nothing focused, the null-conditional
            // makes the first test false, so only the second applies.
            if ((bool?) currentElementsInputScope?.GetValue(FocusManager.IsFocusScopeProperty) == false ||
                focusScopeOfMenubar == currentElementsInputScope)
            {
                MoveFocusAfterElementLoaded(newContentElement);
            }
        }

        private void MoveFocusAfterElementLoaded(FrameworkElement newContentElement)
        {
            // Acts only on content that has not loaded yet; content that is already loaded keeps
            // focus where it is.
            if (!newContentElement.IsLoaded)
            {
                RoutedEventHandler onLoaded = null;
                onLoaded = (s, e) =>
                {
                    // The handler removes itself first, so focus moves only on the first Loaded
                    // and not on later reloads.
                    newContentElement.Loaded -= onLoaded;
                    newContentElement.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
                };
                newContentElement.Loaded += onLoaded;
            }
        }

        private void PlayAnimation()
        {
            // The Rendering handler is attached for an animation and removed once its frames are
            // counted, or on unload or dispose; the next animation attaches it again.
            if (!_initializedFpsMeasuring)
            {
                _initializedFpsMeasuring = true;
                CompositionTarget.Rendering += CompositionTarget_Rendering;
            }

            if (!_animationDisabled)
            {
                _checkFps = true;
                // Invoke runs the lambda synchronously when already on the UI thread; without an
                // Application.Current, the previous value (0.5 at start) stays in use.
                Application.Current?.Dispatcher.Invoke(() => { _animationDuration = Duration; });
            }

            // Any type other than Translate or Fade plays nothing here, even though the snapshot
            // and frame counting are already set up.
            switch (AnimationType)
            {
                case AnimationType.Translate:
                    Translate();
                    break;

                case AnimationType.Fade:
                    Fade();
                    break;
            }
        }

        private void Fade()
        {
            // The snapshot fades out over the incoming content; the shape is not hidden afterwards
            // and holds the animation's end opacity of 0.
            _mPaintArea.Visibility = Visibility.Visible;
            _mMainContent.BeginAnimation(OpacityProperty, CreateAnimation(0, 1, null, true, EasingMode.EaseOut));
            _mPaintArea.BeginAnimation(OpacityProperty, CreateAnimation(1, 0, null, true, EasingMode.EaseIn));
        }

        private void Translate()
        {
            var mainContentRenderTransform = new TranslateTransform();
            var paintAreaRenderTranform = new TranslateTransform();

            // New transforms on every call, so the end offsets of the previous animation do not
            // carry over.
            _mPaintArea.RenderTransform = paintAreaRenderTranform;
            _mMainContent.RenderTransform = mainContentRenderTransform;
            _mPaintArea.Visibility = Visibility.Visible;

            // Opacity follows the easing switch, while the position animations below pass false
            // and so always run linearly.
            _mMainContent.BeginAnimation(OpacityProperty, CreateAnimation(0, 1, null, true, EasingMode.EaseIn));
            _mPaintArea.BeginAnimation(OpacityProperty, CreateAnimation(1, 0, null, true, EasingMode.EaseOut));

            switch (TransitionDirection)
            {
                // With ActualHeight 400, the new content moves from Y 400 to 0 while the snapshot
                // moves from 0 to -400, and the snapshot is hidden when its animation completes.
                case Direction.Up:
                    mainContentRenderTransform.BeginAnimation(TranslateTransform.YProperty,
                        CreateAnimation(ActualHeight, 0, null, false, EasingMode.EaseIn));
                    paintAreaRenderTranform.BeginAnimation(TranslateTransform.YProperty,
                        CreateAnimation(0, -ActualHeight,
                            (s, e) => { _mPaintArea.Visibility = Visibility.Hidden; }, false, EasingMode.EaseIn));
                    break;

                // Mirror of Up: the new content drops in from above, and the snapshot leaves
                // through the bottom.
                case Direction.Down:
                    mainContentRenderTransform.BeginAnimation(TranslateTransform.YProperty,
                        CreateAnimation(-ActualHeight, 0, null, false, EasingMode.EaseIn));
                    paintAreaRenderTranform.BeginAnimation(TranslateTransform.YProperty,
                        CreateAnimation(0, ActualHeight,
                            (s, e) => { _mPaintArea.Visibility = Visibility.Hidden; }, false, EasingMode.EaseIn));
                    break;

                // Horizontal form: the new content enters from the right and the snapshot leaves
                // to the left; Right mirrors this.
                case Direction.Left:
                    mainContentRenderTransform.BeginAnimation(TranslateTransform.XProperty,
                        CreateAnimation(ActualWidth, 0, null, false, EasingMode.EaseIn));
                    paintAreaRenderTranform.BeginAnimation(TranslateTransform.XProperty,
                        CreateAnimation(0, -ActualWidth,
                            (s, e) => { _mPaintArea.Visibility = Visibility.Hidden; }, false, EasingMode.EaseIn));
                    break;

                case Direction.Right:
                    mainContentRenderTransform.BeginAnimation(TranslateTransform.XProperty,
                        CreateAnimation(-ActualWidth, 0, null, false, EasingMode.EaseIn));
                    paintAreaRenderTranform.BeginAnimation(TranslateTransform.XProperty,
                        CreateAnimation(0, ActualWidth,
                            (s, e) => { _mPaintArea.Visibility = Visibility.Hidden; }, false, EasingMode.EaseIn));
                    break;
            }
        }

        private void CheckFps(object state)
        {
            // Runs on a thread-pool thread; the timer is stopped first so it cannot fire again
            // while the sample is evaluated.
            _timer.Change(Timeout.Infinite, Timeout.Infinite);
            // Clearing this makes the next Rendering callback detach the handler.
            _checkFps = false;
            // The reported rate is frames divided by seconds, so 30 frames over 0.5 s prints 60
            // fps.
            System.Diagnostics.Trace.WriteLine((int) (_frameCount / _animationDuration) + " fps");
            // At 0.5 s the threshold is 17 × 0.5 = 8.5, so 8 frames or fewer disables animations,
            // while 9 passes.
            if (_frameCount < MinFps * _animationDuration)
            {
                // fps = too slow
                _animationDisabled = true;
            }

            // Reset so that the next animation starts a fresh sample from zero.
            _frameCount = 0;
            _fpsTrackingRunning = false;
        }

        private void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            // No sample is pending, so the handler removes itself on this frame.
            if (!_checkFps)
            {
                DetachRendering();
                return;
            }

            // The first counted frame starts a one-shot timer whose due time is the duration in
            // milliseconds, so 0.5 s gives 500; Infinite as the period prevents repeats.
            if (!_fpsTrackingRunning)
            {
                _fpsTrackingRunning = true;
                _timer = new System.Threading.Timer(CheckFps, null, (int) (1000 * _animationDuration),
                    Timeout.Infinite);
            }

            _frameCount++;
        }

        private AnimationTimeline CreateAnimation(
            double from,
            double to,
            EventHandler whenDone = null,
            bool useEasingFunction = false,
            EasingMode easingMode = EasingMode.EaseIn)
        {
            // Reads Duration directly, unlike the cached copy, because this runs on the UI thread.
            var duration = new Duration(TimeSpan.FromSeconds(Duration));
            DoubleAnimation animation;
            // Easing applies only when the caller asks for it and EasingAmplitude is not nearly
            // zero; the amplitude itself is not passed to QuadraticEase.
            if (!EasingAmplitude.IsNearlyZero() && useEasingFunction)
            {
                IEasingFunction easingFunction = new QuadraticEase {EasingMode = easingMode};
                animation = new DoubleAnimation(from, to, duration) {EasingFunction = easingFunction};
            }
            else
            {
                animation = new DoubleAnimation(from, to, duration);
            }

            if (whenDone != null)
            {
                // Completed is attached before Freeze, because a frozen Freezable can no longer be
                // modified.
                animation.Completed += whenDone;
            }

            animation.Freeze();
            return animation;
        }

        private Brush CreateBrushFromVisual(Visual visual)
        {
            Guard.NotNull(visual, nameof(visual));
            // The bitmap takes this control's size truncated to whole pixels (300.7 becomes 300)
            // at 96 dpi, so one pixel matches one device-independent unit.
            var renderTargetBitmap =
                new RenderTargetBitmap((int) ActualWidth, (int) ActualHeight, 96, 96, PixelFormats.Pbgra32);
            renderTargetBitmap.Render(visual);
            var brush = new ImageBrush(renderTargetBitmap);
            // Frozen so the two paint areas can share the brush, which can then no longer change.
            brush.Freeze();
            return brush;
        }
    }
}
