/*
 * A user control that shows an icon next to a text link, with dependency properties for the icon,
 * an override brush for it, the text, a command and an automation id. The constructor makes the
 * control its own data context, so bindings in its markup that name no source read these
 * properties. The automation id is not bound; a change callback copies it onto the inner
 * IconButton element.
 */
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;

namespace Dalrotia.Spotlight.UI.Styles.Controls
{
	/// <summary>
	/// Interaction logic for IconLinkButton.xaml
	/// </summary>
	public partial class IconLinkButton : UserControl
	{
		public IconLinkButton()
		{
			// This is set before InitializeComponent so the data context is already in place when
			// the markup's elements are created.
			DataContext = this;
			InitializeComponent();
		}

		public string AutomationId
		{
			get => (string)GetValue(AutomationIdProperty);
			set => SetValue(AutomationIdProperty, value);
		}

		public static readonly DependencyProperty AutomationIdProperty = DependencyProperty.Register(
			nameof(AutomationId),
			typeof(string),
			typeof(IconLinkButton),
			// ReSharper disable once RedundantNameQualifier
			new PropertyMetadata(new PropertyChangedCallback(AutomationIdChanged)));

		/// <summary>
		/// Each new value, null included, is copied to the inner IconButton's
		/// AutomationProperties.AutomationId, so UI automation finds the button itself under that
		/// id.
		/// </summary>
		private static void AutomationIdChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
			(obj as IconLinkButton)?.IconButton.SetValue(AutomationProperties.AutomationIdProperty, args.NewValue);
		}

		public object Icon
		{
			get => GetValue(IconProperty);
			set => SetValue(IconProperty, value);
		}

		public static readonly DependencyProperty IconProperty =
			DependencyProperty.Register(nameof(Icon), typeof(object), typeof(IconLinkButton), new PropertyMetadata(null));

		public string Content
		{
			get => (string)GetValue(ContentProperty);
			set => SetValue(ContentProperty, value);
		}

		public static readonly DependencyProperty ContentProperty =
			DependencyProperty.Register(nameof(Content), typeof(string), typeof(IconLinkButton), new PropertyMetadata("Text"));

		public object IconOverrideBrush
		{
			get => GetValue(IconOverrideBrushProperty);
			set => SetValue(IconOverrideBrushProperty, value);
		}

		public static readonly DependencyProperty IconOverrideBrushProperty =
			DependencyProperty.Register(nameof(IconOverrideBrush), typeof(object), typeof(IconLinkButton), new PropertyMetadata(null));

		public ICommand Command
		{
			get => (ICommand)GetValue(CommandProperty);
			set => SetValue(CommandProperty, value);
		}

		public static readonly DependencyProperty CommandProperty =
			DependencyProperty.Register(nameof(Command), typeof(ICommand), typeof(IconLinkButton), new PropertyMetadata(null));
	}
}
