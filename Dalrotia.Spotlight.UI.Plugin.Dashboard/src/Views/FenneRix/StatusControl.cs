/*
 * Status panel control exposing a title, subtitle, main button text and command, link button text
 * and command, and a StatusBarStyle as dependency properties for a parent to set or bind. After
 * loading its XAML, it points its inner content's DataContext at itself. Internal bindings
 * therefore read these properties, while the control's own DataContext stays inherited from the
 * parent.
 */
using System.Windows;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Utils.Extensions;
using Dalrotia.Spotlight.Common.Utils.MVVM;
using Dalrotia.Spotlight.UI.Common.Enumerations;
using Dalrotia.Spotlight.UI.ViewModels.Extensions;

namespace Dalrotia.Spotlight.UI.Plugin.Dashboard.Views.FenneRix
{
    public partial class StatusControl
    {
        /// <summary>
        /// Title is the only text property with an explicit default, an empty string; SubTitle,
        /// ButtonText and LinkButtonText default to null.
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register(nameof(Title), typeof(string), typeof(StatusControl), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty SubTitleProperty =
            DependencyProperty.Register(nameof(SubTitle), typeof(string), typeof(StatusControl));

        public static readonly DependencyProperty ButtonTextProperty =
            DependencyProperty.Register(nameof(ButtonText), typeof(string), typeof(StatusControl));

        /// <summary>
        /// Both commands default to null until a parent supplies one.
        /// </summary>
        public static readonly DependencyProperty ButtonCommandProperty =
            DependencyProperty.Register(nameof(ButtonCommand), typeof(ICommand), typeof(StatusControl), new PropertyMetadata(null));

        /// <summary>
        /// Registered without metadata, so its default is the default value of the StatusBarStyle
        /// type.
        /// </summary>
        public static readonly DependencyProperty StatusBarStyleProperty =
            DependencyProperty.Register(nameof(StatusBarStyle), typeof(StatusBarStyle), typeof(StatusControl));

        public static readonly DependencyProperty LinkButtonTextProperty =
            DependencyProperty.Register(nameof(LinkButtonText), typeof(string), typeof(StatusControl));

        public static readonly DependencyProperty LinkButtonCommandProperty =
            DependencyProperty.Register(nameof(LinkButtonCommand), typeof(ICommand), typeof(StatusControl));

        public StatusControl()
        {
            // Content exists only after InitializeComponent, and the following cast throws if the
            // root content is not a FrameworkElement.
            InitializeComponent();
            ((FrameworkElement)Content).DataContext = this;
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public string SubTitle
        {
            get => (string)GetValue(SubTitleProperty);
            set => SetValue(SubTitleProperty, value);
        }

        public string ButtonText
        {
            get => (string)GetValue(ButtonTextProperty);
            set => SetValue(ButtonTextProperty, value);
        }

        public ICommand ButtonCommand
        {
            get => (ICommand)GetValue(ButtonCommandProperty);
            set => SetValue(ButtonCommandProperty, value);
        }

        public StatusBarStyle StatusBarStyle
        {
            get => (StatusBarStyle)GetValue(StatusBarStyleProperty);
            set => SetValue(StatusBarStyleProperty, value);
        }

        public string LinkButtonText
        {
            get => (string)GetValue(LinkButtonTextProperty);
            set => SetValue(LinkButtonTextProperty, value);
        }

        public ICommand LinkButtonCommand
        {
            get => (ICommand)GetValue(LinkButtonCommandProperty);
            set => SetValue(LinkButtonCommandProperty, value);
        }
    }
}
