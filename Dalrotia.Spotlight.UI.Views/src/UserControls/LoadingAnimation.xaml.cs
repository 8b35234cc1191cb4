/*
 * Loading indicator built around an ellipse, whose size, stroke thickness, dash pattern and two
 * stroke brushes are dependency properties that can be set or bound from markup. The code-behind
 * only registers these properties and loads the XAML. Unlike the controls that point their content
 * at themselves, it sets no DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Dalrotia.Spotlight.UI.Views.UserControls
{
    /// <summary>
    /// Loading ellipse animation User Control
    /// </summary>
    public partial class LoadingAnimation : UserControl
    {
        public static readonly DependencyProperty EllSizeProperty =
             DependencyProperty.Register("EllSize", typeof(double), typeof(LoadingAnimation),
            new FrameworkPropertyMetadata(0.0));

        /// <summary>
        /// Registered under the name "StrokeThick" to match the CLR property, not the field name,
        /// so markup and bindings must use StrokeThick. Like EllSize, it defaults to 0.0.
        /// </summary>
        public static readonly DependencyProperty StrokeThicknessProperty =
            DependencyProperty.Register("StrokeThick", typeof(double), typeof(LoadingAnimation),
            new FrameworkPropertyMetadata(0.0));

        /// <summary>
        /// The dash pattern is kept as a string, not a numeric collection, and defaults to empty.
        /// The getter hands back the stored value through ToString.
        /// </summary>
        public static readonly DependencyProperty StrokeDashArrayProperty =
           DependencyProperty.Register("StrokeDashArray", typeof(string), typeof(LoadingAnimation),
           new FrameworkPropertyMetadata(string.Empty));

        /// <summary>
        /// The defaults are the shared Brushes.Black for the background stroke and Brushes.White
        /// for the foreground stroke, used unless the host sets its own brushes.
        /// </summary>
        public static readonly DependencyProperty StrokeBackgroundProperty =
          DependencyProperty.Register("StrokeBackground", typeof(Brush), typeof(LoadingAnimation),
          new FrameworkPropertyMetadata(Brushes.Black));

        public static readonly DependencyProperty StrokeForegroundProperty =
         DependencyProperty.Register("StrokeForeground", typeof(Brush), typeof(LoadingAnimation),
         new FrameworkPropertyMetadata(Brushes.White));

        /// <summary>
        /// Sets the ellipse size.
        /// </summary>
        public double EllSize
        {
            get { return (double)GetValue(EllSizeProperty); }
            set { SetValue(EllSizeProperty, value); }
        }

        /// <summary>
        /// Sets the ellipse stroke thickness.
        /// </summary>
        public double StrokeThick
        {
            get { return (double)GetValue(StrokeThicknessProperty); }
            set { SetValue(StrokeThicknessProperty, value); }
        }

        /// <summary>
        /// Sets the ellipse stroke dash array.
        /// </summary>
        public string StrokeDashArray
        {
            get { return GetValue(StrokeDashArrayProperty).ToString(); }
            set { SetValue(StrokeDashArrayProperty, value); }
        }

        /// <summary>
        /// Sets the ellipse stroke background.
        /// </summary>
        public Brush StrokeBackground
        {
            get { return (Brush)GetValue(StrokeBackgroundProperty); }
            set { SetValue(StrokeBackgroundProperty, value); }
        }

        /// <summary>
        /// Sets the ellipse stroke foreground.
        /// </summary>
        public Brush StrokeForeground
        {
            get { return (Brush)GetValue(StrokeForegroundProperty); }
            set { SetValue(StrokeForegroundProperty, value); }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public LoadingAnimation()
        {
            // Loading the XAML is the only work done here. Every property value comes from the
            // defaults above or from the host.
            InitializeComponent();
        }
    }
}
