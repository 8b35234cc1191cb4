/*
 * Blurs the attached element while a dialog is open, if that dialog's display options ask for it.
 * Binding IsDialogOpen drives the change callback, which also needs DialogOptionsProvider to be an
 * IDialogViewModel. The callback hands the open state and options to HandleStateChange, which
 * swaps the element's Effect for a blur and later puts the saved one back.
 */
namespace Dalrotia.Spotlight.UI.Views.Behaviors
{
	using System.Windows;
	using System.Windows.Media.Effects;
	using Dalrotia.Spotlight.Core.Ui.Foundation;
	using Microsoft.Xaml.Behaviors;

	internal class BlurDialogBoxHostBehavior : Behavior<FrameworkElement>
	{
		public static readonly DependencyProperty IsDialogOpenProperty =
			DependencyProperty.Register(
				nameof(IsDialogOpen),
				typeof(bool),
				typeof(BlurDialogBoxHostBehavior),
				new PropertyMetadata(OnIsDialogOpenPropertyChanged));

		public static readonly DependencyProperty DialogOptionsProviderProperty =
			DependencyProperty.Register(
				nameof(DialogOptionsProvider),
				typeof(object),
				typeof(BlurDialogBoxHostBehavior));

		/// <summary>
		/// The effect to restore on close. It is first taken at attach time and then replaced each
		/// time a blur is applied.
		/// </summary>
		private Effect _previousEffect;

		protected override void OnAttached()
		{
			base.OnAttached();
			_previousEffect = AssociatedObject.Effect;
		}

		public bool IsDialogOpen
		{
			get => (bool)GetValue(IsDialogOpenProperty);
			set => SetValue(IsDialogOpenProperty, value);
		}

		public object DialogOptionsProvider
		{
			get => GetValue(DialogOptionsProviderProperty);
			set => SetValue(DialogOptionsProviderProperty, value);
		}

		private static void OnIsDialogOpenPropertyChanged(DependencyObject d,
			DependencyPropertyChangedEventArgs e)
		{
			if (!(d is BlurDialogBoxHostBehavior behavior))
			{
				return;
			}

			// Changes that arrive before the behavior is attached, or with no IDialogViewModel
			// provider, are ignored rather than deferred.
			if (e.NewValue is bool isDialogOpen
				&& behavior.AssociatedObject != null
				&& behavior.DialogOptionsProvider is IDialogViewModel dialog)
			{
				behavior.HandleStateChange(isDialogOpen, dialog.DisplayOptions);
			}
		}

		private void HandleStateChange(bool isDialogOpen, DialogDisplayOptions option)
		{

			// Closing always restores the saved effect, even when the matching open applied no
			// blur.
			if (!isDialogOpen)
			{
				AssociatedObject.Effect = _previousEffect;
				return;
			}

			// A flag test, so BlurWindow combined with other options still blurs.
			if (!((option & DialogDisplayOptions.BlurWindow) == DialogDisplayOptions.BlurWindow))
			{
				return;
			}

			// The effect is saved just before the blur replaces it, so closing puts back whatever
			// was set when the dialog opened.
			_previousEffect = AssociatedObject.Effect;
			AssociatedObject.Effect = new BlurEffect
									  {
										  KernelType = KernelType.Box,
										  Radius = 7,
										  RenderingBias = RenderingBias.Performance
									  };
		}
	}
}
