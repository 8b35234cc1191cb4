/*
 * Keeps an integer Rating and mirrors it onto the check boxes inside the control's root Grid, so
 * the first Rating boxes are checked and the rest are cleared. RatingChanged runs on every change
 * of the dependency property, however the change is made. Clicking or checking a star reads the
 * star's Tag as the new rating and writes it through the Rating property. The _updateCount counter
 * makes any nested call to ClickEventHandler return while one is already running.
 */
namespace Dalrotia.Spotlight.UI.Views.UserControls
{
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;

    public partial class StarRatingControl
    {
        public static readonly DependencyProperty RatingProperty = DependencyProperty.Register("Rating", typeof(int), typeof(StarRatingControl), new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, RatingChanged));
        private const int MaxNumberOfStars = 5;
        private int _updateCount;

        public StarRatingControl()
        {
            this.InitializeComponent();
        }

        public int Rating
        {
            get { return (int)this.GetValue(RatingProperty); }
            set
            {
                // Clamping happens here when the value goes through this property, e.g. 7 is
                // stored as 5 and -1 as 0.
                if (value < 0)
                {
                    this.SetValue(RatingProperty, 0);
                }
                else if (value > MaxNumberOfStars)
                {
                    this.SetValue(RatingProperty, MaxNumberOfStars);
                }
                else
                {
                    this.SetValue(RatingProperty, value);
                }
            }
        }

        private static void RatingChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(sender is StarRatingControl control))
            {
                return;
            }

            var rating = (int)e.NewValue;

            // Children are walked by index, so a non-CheckBox child still takes up a position.
            // With rating 3 and five boxes, indexes 0 to 2 are checked and 3 to 4 cleared.
            var children = ((Grid)control.Content).Children;
            CheckBox checkBox = null;
            for (var i = 0; i < rating; i++)
            {
                checkBox = children[i] as CheckBox;
                if (checkBox != null)
                {
                    checkBox.IsChecked = true;
                }
            }

            for (var i = rating; i < children.Count; i++)
            {
                checkBox = children[i] as CheckBox;
                if (checkBox != null)
                {
                    checkBox.IsChecked = false;
                }
            }
        }

        private void ClickEventHandler(object sender, RoutedEventArgs args)
        {
            if (this._updateCount > 0)
            {
                return;
            }
            
            Interlocked.Increment(ref this._updateCount);
            try
            {
                var star = sender as CheckBox;
                if (star == null)
                {
                    return;
                }

                // The star's Tag must hold an integer string, or int.Parse throws.
                var starRating = int.Parse(star.Tag.ToString());
                // When the clicked star already matches the rating, the property does not change
                // and RatingChanged does not run. The star is re-checked here so the click does
                // not leave it cleared.
                if (this.Rating == starRating)
                {
                    star.IsChecked = true;
                }
                else
                {
                    this.Rating = starRating;
                }
            }
            finally
            {
                Interlocked.Decrement(ref this._updateCount);
            }
        }

        /// <summary>
        /// Checked is routed to the same logic as Click.
        /// </summary>
        private void CheckedEventHandler(object sender, RoutedEventArgs args)
        {
            this.ClickEventHandler(sender, args);
        }
    }
}
