using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.SmartScan.Steps;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Dalrotia.Spotlight.UI.Views.Pages.SmartScan.UserControls
{
    /// <summary>
    ///     The scan progressbar which contains the scan step items.
    /// </summary>
    public partial class ScanProgressBar : UserControl
    {
        /// <inheritdoc />
        public ScanProgressBar()
        {
            InitializeComponent();
        }

        /// <summary>
        ///     Gets or sets the progress (0-100%).
        /// </summary>
        public double Progress
        {
            get { return (double)GetValue(ProgressProperty); }
            set { SetValue(ProgressProperty, value); }
        }

        /// <summary>
        ///     Gets or sets the used scan steps.
        /// </summary>
        public IEnumerable<ScanStep> ScanSteps
        {
            get { return (IEnumerable<ScanStep>)GetValue(ScanStepsProperty); }
            set { SetValue(ScanStepsProperty, value); }
        }

        /// <summary>
        ///     Gets or sets the progress value in percent for each used scan step.
        /// </summary>
        public double ProgressPerStep
        {
            get { return (double)GetValue(ProgressPerStepProperty); }
            set { SetValue(ProgressPerStepProperty, value); }
        }

        /// <summary>
        ///     Called when the progress was changed.
        /// </summary>
        /// <param name="d">Reference to this class.</param>
        /// <param name="e">The old/new progress values.</param>
        private static void ProgressChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ScanProgressBar)?.ProgressChanged(e);
        }

        /// <summary>
        ///     Called when the used scan steps changed.
        /// </summary>
        /// <param name="d">Reference to this class.</param>
        /// <param name="e">The old/new scan steps values.</param>
        private static void ScanStepsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ScanProgressBar)?.ScanStepsChanged(e);
        }

        /// <summary>
        ///     Called when the progress was changed.
        /// </summary>
        /// <param name="e">The old/new progress values.</param>
        private void ProgressChanged(DependencyPropertyChangedEventArgs e)
        {
            // Without steps, ProgressPerStep has not been computed and the division below would be
            // meaningless.
            if (ScanSteps == null || !ScanSteps.Any())
            {
                return;
            }

            var progress = (double)e.NewValue;
            // The step in progress is the index; for example, with 4 steps (25 each), a progress
            // of 60 gives index 2 and total 50.
            var currentIndex = (int)Math.Floor(progress / ProgressPerStep);
            var total = currentIndex * ProgressPerStep;

            // The last item is skipped, so there is one bar segment fewer than the number of
            // steps; each segment links a step to the next one.
            for (int i = 0; i < ScanStepItems.Items.Count - 1; i++)
            {
                // Containers may not be generated yet, for example before layout, so the lookup
                // can return null and that segment is skipped.
                var item = GetChildOfType<ProgressBar>(ScanStepItems.ItemContainerGenerator.ContainerFromIndex(i));
                if (item == null)
                {
                    continue;
                }

                if (progress <= 0)
                {
                    // A progress of zero or less resets every segment to empty.
                    item.Value = 0;
                }
                else if (i < currentIndex)
                {
                    item.Value = ProgressPerStep;
                }
                else
                {
                    // The partial segment gets the remainder within the current step, here 60 - 50
                    // = 10, and later segments are left as they are.
                    item.Value = progress - total;
                    break;
                }
            }
        }

        /// <summary>
        ///     Called when the used scan steps changed.
        /// </summary>
        /// <param name="e">The old/new scan steps values.</param>
        private void ScanStepsChanged(DependencyPropertyChangedEventArgs e)
        {
            var steps = e.NewValue as IEnumerable<ScanStep>;
            if (steps != null)
            {
                // Count() enumerates the sequence, so the steps must be enumerable more than once.
                var amount = steps.Count();
                if (amount < 1)
                {
                    // With no steps, ProgressPerStep keeps its previous value.
                    return;
                }

                // The share for each step, for example 100 / 4 = 25.
                this.ProgressPerStep = 100d / amount;

                if (amount == 1)
                {
                    // A single step has no segment to connect, so the bar is hidden.
                    ProgressBar.Visibility = Visibility.Collapsed;
                    return;
                }

                this.ProgressBar.Visibility = Visibility.Visible;

                foreach (var gradientStop in this.ProgressBarGradientBrushes.GradientStops)
                {
                    // Every stop moves to (n-1)/n, for example 3/4 = 0.75 with 4 steps.
                    gradientStop.Offset = (double)(amount - 1) / amount;
                }
            }

        }

        /// <summary>
        ///     Gets a child of a given type.
        /// </summary>
        /// <typeparam name="T">The type.</typeparam>
        /// <param name="depObj">The object.</param>
        /// <returns>A child of a given type or null;</returns>
        private static T GetChildOfType<T>(DependencyObject depObj)
            where T : DependencyObject
        {
            if (depObj == null)
            {
                return null;
            }

            // This is a depth-first search that returns the first match in child order, including
            // matches nested deeper in the tree.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
            {
                var child = VisualTreeHelper.GetChild(depObj, i);

                var result = (child as T) ?? GetChildOfType<T>(child);
                if (result != null)
                {
                    return result;
                }
            }

            return null;
        }

        /// <summary>
        ///     The <see cref="Progress" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty ProgressProperty = DependencyProperty.Register(
        "Progress",
        typeof(double),
        typeof(ScanProgressBar),
        new PropertyMetadata(
            0d,
            ProgressChanged));

        /// <summary>
        ///     The <see cref="ScanSteps" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty ScanStepsProperty = DependencyProperty.Register(
        "ScanSteps",
        typeof(IEnumerable<ScanStep>),
        typeof(ScanProgressBar),
        new PropertyMetadata(
            null,
            ScanStepsChanged));

        /// <summary>
        ///     The <see cref="ProgressPerStep" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty ProgressPerStepProperty = DependencyProperty.Register(
        "ProgressPerStep",
        typeof(double),
        typeof(ScanProgressBar),
        new PropertyMetadata(
            0d));
    }
}
