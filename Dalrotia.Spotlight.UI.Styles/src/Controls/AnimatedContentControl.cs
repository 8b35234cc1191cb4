/*
 * Replaces content with an animated transition: OnContentChanged renders the presenter into a
 * frozen bitmap brush and puts it on the template's paint-area shapes.
 * BeginAnimateContentReplacement then picks a fade, scale, scroll, scroll-back or translate
 * routine that moves the live presenter and the snapshot against each other. Each timeline comes
 * from CreateAnimation, which reads Duration and EasingAmplitude at call time and clears
 * IsAnimationPlaying when it completes. A Rendering hook and a one-shot timer count frames while
 * an animation starts, and too few frames sets a static flag that stops animation for all
 * instances. Focus is moved into new content once it loads.
 */
using Dalrotia.Common.Guards;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Core.Ui.Animations;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace Dalrotia.Spotlight.UI.Styles.Controls
{
    /// <summary>
    /// Disposal releases only the frame-rate timer held in _timer.
    /// </summary>
    public class AnimatedContentControl : ContentControl, IDisposable
    {
        #region DependencyProperties

        /// <summary>
        /// None, the default, makes OnContentChanged skip animation; the other values choose the
        /// routine in BeginAnimateContentReplacement.
        /// </summary>
        public static readonly DependencyProperty AnimationTypeProperty =
            DependencyProperty.Register(
                "AnimationType",
                typeof(AnimationType),
                typeof(AnimatedContentControl),
                new PropertyMetadata(AnimationType.None));
        public AnimationType AnimationType
        {
            get => (AnimationType)GetValue(AnimationTypeProperty);
            set => SetValue(AnimationTypeProperty, value);
        }

        /// <summary>
        /// Length in seconds of every timeline, and also how long the frame counter runs; 0.5 by
        /// default.
        /// </summary>
        public static readonly DependencyProperty DurationProperty =
            DependencyProperty.Register(
                "Duration",
                typeof(double),
                typeof(AnimatedContentControl),
                new PropertyMetadata(0.5));
        public double Duration
        {
            get => (double)GetValue(DurationProperty);
            set => SetValue(DurationProperty, value);
        }


        /// <summary>
        /// Only whether this is nearly zero matters: any other value turns on a QuadraticEase for
        /// the opacity timelines that ask for easing, and the magnitude itself is not used.
        /// </summary>
        public static readonly DependencyProperty EasingAmplitudeProperty =
            DependencyProperty.Register(
                "EasingAmplitude",
                typeof(double),
                typeof(AnimatedContentControl),
                new PropertyMetadata(0d));
        public double EasingAmplitude
        {
            get => (double)GetValue(EasingAmplitudeProperty);
            set => SetValue(EasingAmplitudeProperty, value);
        }

        /// <summary>
        /// Scale sets both origins to an edge point in relative coordinates that depends on
        /// TransitionDirection; both default to the center.
        /// </summary>
        public static readonly DependencyProperty NewTransformOriginProperty =
            DependencyProperty.Register(
                "NewTransformOrigin",
                typeof(Point),
                typeof(AnimatedContentControl),
                new PropertyMetadata(new Point(0.5, 0.5)));
        public Point NewTransformOrigin
        {
            get => (Point)GetValue(NewTransformOriginProperty);
            set => SetValue(NewTransformOriginProperty, value);
        }

        public static readonly DependencyProperty OldTransformOriginProperty =
            DependencyProperty.Register(
                "OldTransformOrigin",
                typeof(Point),
                typeof(AnimatedContentControl),
                new PropertyMetadata(new Point(0.5, 0.5)));
        public Point OldTransformOrigin
        {
            get => (Point)GetValue(OldTransformOriginProperty);
            set => SetValue(OldTransformOriginProperty, value);
        }

        /// <summary>
        /// Chooses axis and sign for the scale, scroll, scroll-back and translate routines; Fade
        /// ignores it. Down by default.
        /// </summary>
        public static readonly DependencyProperty TransitionDirectionProperty =
            DependencyProperty.Register(
                "TransitionDirection",
                typeof(Direction),
                typeof(AnimatedContentControl),
                new PropertyMetadata(Direction.Down));
        public Direction TransitionDirection
        {
            get => (Direction)GetValue(TransitionDirectionProperty);
            set => SetValue(TransitionDirectionProperty, value);
        }


        /// <summary>
        /// Set true as an animation starts and false by the first Completed of any timeline from
        /// CreateAnimation, so it can drop before parallel timelines end.
        /// </summary>
        public static readonly DependencyProperty IsAnimationPlayingProperty =
            DependencyProperty.Register(
                "IsAnimationPlaying",
                typeof(bool),
                typeof(AnimatedContentControl),
                new PropertyMetadata(false));
        public bool IsAnimationPlaying
        {
            get => (bool)GetValue(IsAnimationPlayingProperty);
            set => SetValue(IsAnimationPlayingProperty, value);
        }

        #endregion

        #region ?Fps tracking

        /// <summary>
        /// Threshold in frames per second; CheckFps compares the counted frames with MinFps times
        /// the animation duration.
        /// </summary>
        private const int MinFps = 17;
        /// <summary>
        /// Static, so one slow measurement turns animation off for every instance; only CheckFps
        /// writes it, and only to true.
        /// </summary>
        private static bool _animationDisabled;
        /// <summary>
        /// Copy of Duration that CheckFps reads on a timer thread instead of the dependency
        /// property.
        /// </summary>
        private double _animationDuration = .5;

        /// <summary>
        /// True while frames should be counted; CheckFps clears it, and the next Rendering call
        /// then detaches the hook.
        /// </summary>
        private bool _checkFps;

        /// <summary>
        /// Set by the first counted frame when it starts the timer, so one measurement creates one
        /// timer.
        /// </summary>
        private bool _fpsTrackingRunning;
        private int _frameCount;

        /// <summary>
        /// Keeps CompositionTarget_Rendering from being subscribed twice.
        /// </summary>
        private bool _initializedFpsMeasuring;

        private Timer _timer;

        #endregion


        /// <summary>
        /// Template parts; each is null if the template lacks it or it has another type, and then
        /// no animation runs.
        /// </summary>
        private ContentPresenter _mMainContent;
        private Shape _mPaintArea;
        private Shape _mPaintAreaAbove;

        static AnimatedContentControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(AnimatedContentControl),
                new FrameworkPropertyMetadata(typeof(AnimatedContentControl)));
        }

        public AnimatedContentControl()
        {
            Focusable = false;
        }

        /// <summary>
        /// FindName with an as cast leaves a field null rather than throwing when a part is missing
        /// or of the wrong type.
        /// </summary>
        public override void OnApplyTemplate()
        {
            _mPaintArea = Template.FindName("PART_PaintArea", this) as Shape;
            _mPaintAreaAbove = Template.FindName("PART_PaintAreaAbove", this) as Shape;
            _mMainContent = Template.FindName("PART_MainContent", this) as ContentPresenter;

            base.OnApplyTemplate();
        }

        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _timer?.Dispose();
            }
        }
        #endregion

        /// <summary>
        /// The presenter is rendered into the brush before the base call; the routines then show
        /// that picture on the paint areas and animate it away while the presenter animates in. A
        /// zero width or height skips animation, since the bitmap needs a positive size.
        /// </summary>
        protected override void OnContentChanged(object oldContent, object newContent)
        {
            // move focus after new content was created
            HandleFocus(newContent);

            // animate only if necessary
            if (_mPaintArea != null && _mMainContent != null && _mPaintAreaAbove != null &&
                AnimationType != AnimationType.None && !_animationDisabled &&
                ActualWidth > 0 && ActualHeight > 0)
            {
                var brush = CreateBrushFromVisual(_mMainContent);
                _mPaintArea.Fill = brush;
                // Clears what an earlier transition left on the lower area: transform, visibility
                // and opacity; each routine makes an area visible again itself.
                _mPaintArea.RenderTransform = null;
                _mPaintArea.Visibility = Visibility.Hidden;
                _mPaintArea.Opacity = 1;

                // The upper area shares the same frozen brush; only ScrollBack shows it.
                _mPaintAreaAbove.Fill = brush;
                _mPaintAreaAbove.Visibility = Visibility.Hidden;

                BeginAnimateContentReplacement();
            }

            base.OnContentChanged(oldContent, newContent);
        }

        protected override void OnVisualChildrenChanged(DependencyObject visualAdded, DependencyObject visualRemoved)
        {
            // move focus if new content is not yet visible
            HandleFocus(visualAdded);

            base.OnVisualChildrenChanged(visualAdded, visualRemoved);
        }

        /// <summary>
        /// Acts only on FrameworkElement content. If nothing has keyboard focus, focusedFocusScope
        /// is null, the first test is false, and focus moves only when this control's own scope is
        /// null too.
        /// </summary>
        private void HandleFocus(object newContent)
        {
            if (newContent is FrameworkElement newContentElement)
            {
                var currentFocusScope = FocusManager.GetFocusScope(this);
                var focusedElement = Keyboard.FocusedElement as DependencyObject;
                var focusedFocusScope = focusedElement != null ? FocusManager.GetFocusScope(focusedElement) : null;

                // check if the focused element's scope is not marked as FocusScope or control and focused element belong to the same FocusScope
                if ((bool?)focusedFocusScope?.GetValue(FocusManager.IsFocusScopeProperty) == false ||
                    currentFocusScope == focusedFocusScope)
                {
                    MoveFocusAfterElementLoaded(newContentElement);
                }
            }
        }

        /// <summary>
        /// Only content that is not loaded yet gets a handler; for an element already loaded
        /// nothing is done. The handler removes itself, so it runs once, and moves focus to the
        /// first focusable element inside the content.
        /// </summary>
        private void MoveFocusAfterElementLoaded(FrameworkElement newContentElement)
        {
            if (!newContentElement.IsLoaded)
            {
                // Declared before assignment so the lambda can unsubscribe itself by reference.
                RoutedEventHandler onLoaded = null;
                onLoaded = (s, e) =>
                {
                    newContentElement.Loaded -= onLoaded;
                    newContentElement.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
                };
                newContentElement.Loaded += onLoaded;
            }
        }

        #region ?Fps tracking

        /// <summary>
        /// The Rendering hook is attached when none is active and removes itself on the first
        /// frame after the measurement ends.
        /// </summary>
        private void BeginAnimateContentReplacement()
        {
            // CompositionTarget_Rendering resets this flag when it detaches, so the hook is
            // attached again on the next transition.
            if (!_initializedFpsMeasuring)
            {
                _initializedFpsMeasuring = true;
                CompositionTarget.Rendering += CompositionTarget_Rendering;
            }

            if (!_animationDisabled)
            {
                _checkFps = true;

                // Invoke from the UI thread runs the copy at once; without an Application the
                // previous duration stays.
                Application.Current?.Dispatcher.Invoke(() => { _animationDuration = Duration; });
            }
            IsAnimationPlaying = true;

            switch (AnimationType)
            {

                // start animation(s)
                case AnimationType.Translate:
                    BeginTranslateAnimateContentReplacement();
                    break;

                case AnimationType.Fade:
                    BeginFadeAnimateContentReplacement();
                    break;

                case AnimationType.Scale:
                    BeginScaleAnimateContentReplacement();
                    break;

                case AnimationType.Scroll:
                    BeginScrollAnimateContentReplacement();
                    break;

                case AnimationType.ScrollBack:
                    BeginScrollBackAnimateContentReplacement();
                    break;
            }
        }

        /// <summary>
        /// Cross-fade: the presenter goes from 0 to 1 with EaseOut and the snapshot from 1 to 0
        /// with EaseIn; easing applies only when EasingAmplitude is not nearly zero.
        /// </summary>
        private void BeginFadeAnimateContentReplacement()
        {
            _mPaintArea.Visibility = Visibility.Visible;

            _mMainContent.BeginAnimation(OpacityProperty,
                CreateAnimation(0, 1, useEasingFunction: true, easingMode: EasingMode.EaseOut));
            _mPaintArea.BeginAnimation(OpacityProperty,
                CreateAnimation(1, 0, useEasingFunction: true, easingMode: EasingMode.EaseIn));
        }

        /// <summary>
        /// The snapshot shrinks to 0 and the new content grows from 0 on one axis: Y for Up, Down
        /// and Center, X for Left and Right. The ScaleTransforms get no center of their own; only
        /// the two origin properties are set per direction.
        /// </summary>
        private void BeginScaleAnimateContentReplacement()
        {
            var currentScaleTransform = new ScaleTransform();
            var oldScaleTransform = new ScaleTransform();
            _mPaintArea.RenderTransform = oldScaleTransform;
            _mMainContent.RenderTransform = currentScaleTransform;
            _mPaintArea.Visibility = Visibility.Visible;

            switch (TransitionDirection)
            {

                case Direction.Up:
                    NewTransformOrigin = new Point(0.5, 0);
                    OldTransformOrigin = new Point(0.5, 1);

                    currentScaleTransform.BeginAnimation(ScaleTransform.ScaleYProperty,
                        CreateAnimation(0, 1));
                    oldScaleTransform.BeginAnimation(ScaleTransform.ScaleYProperty,
                        CreateAnimation(1, 0));
                    break;

                case Direction.Down:
                    NewTransformOrigin = new Point(0.5, 1);
                    OldTransformOrigin = new Point(0.5, 0);

                    currentScaleTransform.BeginAnimation(ScaleTransform.ScaleYProperty,
                        CreateAnimation(0, 1));
                    oldScaleTransform.BeginAnimation(ScaleTransform.ScaleYProperty,
                        CreateAnimation(1, 0));
                    break;

                case Direction.Left:
                    NewTransformOrigin = new Point(1, 0.5);
                    OldTransformOrigin = new Point(0, 0.5);

                    currentScaleTransform.BeginAnimation(ScaleTransform.ScaleXProperty,
                        CreateAnimation(0, 1));
                    oldScaleTransform.BeginAnimation(ScaleTransform.ScaleXProperty,
                        CreateAnimation(1, 0));
                    break;

                case Direction.Right:
                    NewTransformOrigin = new Point(0, 0.5);
                    OldTransformOrigin = new Point(1, 0.5);

                    currentScaleTransform.BeginAnimation(ScaleTransform.ScaleXProperty,
                        CreateAnimation(0, 1));
                    oldScaleTransform.BeginAnimation(ScaleTransform.ScaleXProperty,
                        CreateAnimation(1, 0));
                    break;

                case Direction.Center:
                    NewTransformOrigin = new Point(0.5, 0.5);
                    OldTransformOrigin = new Point(0.5, 0.5);

                    // special animation (not only downscale, but also an upscale) to mimic "slide back" animation
                    var oldDurationValue = Duration; // save the original duration
                    // While Duration is 0, CreateAnimation builds a zero-length timeline, so the
                    // new content is at full scale at once and only the old picture shrinks; that
                    // early completion also clears IsAnimationPlaying. Setting Duration writes the
                    // dependency property itself, hence the restore before the next timeline is
                    // built.
                    Duration = 0;
                    currentScaleTransform.BeginAnimation(ScaleTransform.ScaleYProperty,
                        CreateAnimation(0, 1));
                    Duration = oldDurationValue; // restore the original duration

                    oldScaleTransform.BeginAnimation(ScaleTransform.ScaleYProperty,
                        CreateAnimation(1, 0));
                    break;
            }
        }

        /// <summary>
        /// Only the presenter moves, sliding in over the still snapshot, which is hidden when the
        /// slide ends. With height 300, Up starts the content at Y = -300 and Down at Y = 300.
        /// </summary>
        private void BeginScrollAnimateContentReplacement()
        {
            var currentTranslateTransform = new TranslateTransform();
            _mMainContent.RenderTransform = currentTranslateTransform;
            _mPaintArea.Visibility = Visibility.Visible;
            // Drops a transform left by an earlier translate or scale so the snapshot stays in
            // place.
            _mPaintArea.RenderTransform = null;

            switch (TransitionDirection)
            {

                case Direction.Up:
                    currentTranslateTransform.BeginAnimation(TranslateTransform.YProperty,
                        CreateAnimation(-ActualHeight, 0,
                            (s, e) => { _mPaintArea.Visibility = Visibility.Hidden; }));
                    break;

                case Direction.Down:
                    currentTranslateTransform.BeginAnimation(TranslateTransform.YProperty,
                        CreateAnimation(ActualHeight, 0, (s, e) => { _mPaintArea.Visibility = Visibility.Hidden; }));
                    break;

                case Direction.Left:
                    currentTranslateTransform.BeginAnimation(TranslateTransform.XProperty,
                        CreateAnimation(ActualWidth, 0, (s, e) => { _mPaintArea.Visibility = Visibility.Hidden; }));
                    break;

                case Direction.Right:
                    currentTranslateTransform.BeginAnimation(TranslateTransform.XProperty,
                        CreateAnimation(-ActualWidth, 0,
                            (s, e) => { _mPaintArea.Visibility = Visibility.Hidden; }));
                    break;
            }
        }

        /// <summary>
        /// Leaves the presenter alone and slides the snapshot on the upper area away to uncover it,
        /// in the opposite sense to Scroll: Up moves the old picture down to +ActualHeight, Left
        /// moves it to -ActualWidth.
        /// </summary>
        private void BeginScrollBackAnimateContentReplacement()
        {
            var oldTranslateTransform = new TranslateTransform();
            _mPaintAreaAbove.RenderTransform = oldTranslateTransform;
            _mPaintAreaAbove.Visibility = Visibility.Visible;

            switch (TransitionDirection)
            {
                case Direction.Up:
                    oldTranslateTransform.BeginAnimation(TranslateTransform.YProperty,
                        CreateAnimation(0, ActualHeight, (s, e) => { _mPaintAreaAbove.Visibility = Visibility.Hidden; }));
                    break;

                case Direction.Down:
                    oldTranslateTransform.BeginAnimation(TranslateTransform.YProperty,
                        CreateAnimation(0, -ActualHeight, (s, e) => { _mPaintAreaAbove.Visibility = Visibility.Hidden; }));
                    break;

                case Direction.Left:
                    oldTranslateTransform.BeginAnimation(TranslateTransform.XProperty,
                        CreateAnimation(0, -ActualWidth, (s, e) => { _mPaintAreaAbove.Visibility = Visibility.Hidden; }));
                    break;

                case Direction.Right:
                    oldTranslateTransform.BeginAnimation(TranslateTransform.XProperty,
                        CreateAnimation(0, ActualWidth, (s, e) => { _mPaintAreaAbove.Visibility = Visibility.Hidden; }));
                    break;
            }
        }

        /// <summary>
        /// Both move the same way while cross-fading: with height 300 and Down, the new content
        /// moves from Y = 300 to 0 while the snapshot moves from 0 to -300.
        /// </summary>
        private void BeginTranslateAnimateContentReplacement()
        {
            var currentTranslateTransform = new TranslateTransform();
            var oldTranslateTransform = new TranslateTransform();
            _mPaintArea.RenderTransform = oldTranslateTransform;
            _mMainContent.RenderTransform = currentTranslateTransform;
            _mPaintArea.Visibility = Visibility.Visible;

            _mMainContent.BeginAnimation(OpacityProperty, CreateAnimation(0, 1, useEasingFunction: true));
            _mPaintArea.BeginAnimation(OpacityProperty,
                CreateAnimation(1, 0, useEasingFunction: true, easingMode: EasingMode.EaseOut));

            switch (TransitionDirection)
            {
                case Direction.Up:
                    currentTranslateTransform.BeginAnimation(TranslateTransform.YProperty,
                        CreateAnimation(-ActualHeight, 0));
                    oldTranslateTransform.BeginAnimation(TranslateTransform.YProperty, CreateAnimation(0,
                        ActualHeight, (s, e) => { _mPaintArea.Visibility = Visibility.Hidden; }));
                    break;

                case Direction.Down:
                    currentTranslateTransform.BeginAnimation(TranslateTransform.YProperty,
                        CreateAnimation(ActualHeight, 0));
                    oldTranslateTransform.BeginAnimation(TranslateTransform.YProperty, CreateAnimation(0,
                        -ActualHeight, (s, e) => { _mPaintArea.Visibility = Visibility.Hidden; }));
                    break;

                case Direction.Left:
                    currentTranslateTransform.BeginAnimation(TranslateTransform.XProperty,
                        CreateAnimation(ActualWidth, 0));
                    oldTranslateTransform.BeginAnimation(TranslateTransform.XProperty, CreateAnimation(0,
                        -ActualWidth, (s, e) => { _mPaintArea.Visibility = Visibility.Hidden; }));
                    break;

                case Direction.Right:
                    currentTranslateTransform.BeginAnimation(TranslateTransform.XProperty,
                        CreateAnimation(-ActualWidth, 0));
                    oldTranslateTransform.BeginAnimation(TranslateTransform.XProperty, CreateAnimation(0,
                        ActualWidth, (s, e) => { _mPaintArea.Visibility = Visibility.Hidden; }));
                    break;
            }
        }


        /// <summary>
        /// Runs once on a thread-pool thread when the timer fires. With Duration 0.5 the limit is
        /// 17 × 0.5 = 8.5 frames: 8 frames logs (int)(8 / 0.5) = 16 fps and disables animation, 9
        /// logs 18 fps and keeps it.
        /// </summary>
        private void CheckFps(object state)
        {
            // Change(-1, -1) stops the timer from firing again.
            _timer.Change(-1, -1);
            _checkFps = false;

            Trace.WriteLine((int)(_frameCount / _animationDuration) + " fps");

            if (_frameCount < MinFps * _animationDuration)
            {
                _animationDisabled = true;
            }

            // Resetting the counter and flag lets the next transition start a fresh measurement.
            _frameCount = 0;
            _fpsTrackingRunning = false;
        }

        /// <summary>
        /// Called on the UI thread for each frame while subscribed. The first frame with _checkFps
        /// set starts a one-shot timer for the animation length (0.5 s gives 1000 × 0.5 = 500 ms,
        /// period -1), and every frame until CheckFps runs is counted.
        /// </summary>
        private void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            // Once a measurement ends, the hook detaches on the next frame and clears the flag so
            // BeginAnimateContentReplacement attaches it again.
            if (!_checkFps)
            {
                CompositionTarget.Rendering -= CompositionTarget_Rendering;
                _initializedFpsMeasuring = false;
                return;
            }

            if (!_fpsTrackingRunning)
            {
                _fpsTrackingRunning = true;
                _timer = new Timer(CheckFps, null, (int)(1000 * _animationDuration), -1);
            }

            _frameCount++;
        }

        #endregion

        #region ?helpers

        /// <summary>
        /// Reads Duration when called, so a later change affects only timelines built afterwards.
        /// Easing needs both useEasingFunction and a non-zero EasingAmplitude; otherwise the
        /// timeline is linear.
        /// </summary>
        private AnimationTimeline CreateAnimation(double from, double to, EventHandler whenDone = null,
            bool useEasingFunction = false, EasingMode easingMode = EasingMode.EaseIn)
        {
            var duration = new Duration(TimeSpan.FromSeconds(Duration));
            DoubleAnimation animation;

            if (!FloatUtils.IsNearlyZero(EasingAmplitude) && useEasingFunction)
            {
                var easingFunction = new QuadraticEase { EasingMode = easingMode };
                animation = new DoubleAnimation(from, to, duration)
                {
                    EasingFunction = easingFunction
                };
            }
            else
            {
                animation = new DoubleAnimation(from, to, duration);
            }

            // Handlers are attached before Freeze, since a frozen timeline cannot be modified.
            animation.Completed += OnAnimationCompleted;
            if (whenDone != null)
            {
                animation.Completed += whenDone;
            }

            animation.Freeze();
            return animation;
        }

        /// <summary>
        /// Any completing timeline from CreateAnimation clears IsAnimationPlaying, whichever
        /// routine started it.
        /// </summary>
        private void OnAnimationCompleted(object sender, EventArgs e)
        {
            if (sender is Timeline timeline)
            {
                timeline.Completed -= OnAnimationCompleted;
            }

            IsAnimationPlaying = false;
        }

        /// <summary>
        /// The bitmap takes this control's size, not the visual's, truncated to whole pixels (320.6
        /// becomes 320), at 96 dpi so one pixel matches one device-independent unit. Freezing lets
        /// both paint areas share the brush.
        /// </summary>
        private Brush CreateBrushFromVisual(Visual visual)
        {
            Guard.NotNull(visual, nameof(visual));

            var bmpSource = new RenderTargetBitmap((int)ActualWidth, (int)ActualHeight, 96, 96, PixelFormats.Pbgra32);
            bmpSource.Render(visual);
            var brush = new ImageBrush(bmpSource);
            brush.Freeze();

            return brush;
        }

        #endregion
    }
}
