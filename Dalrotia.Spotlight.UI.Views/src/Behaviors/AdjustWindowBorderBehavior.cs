// ReSharper disable HeuristicUnreachableCode
#pragma warning disable HeuristicUnreachableCode
namespace Dalrotia.Spotlight.UI.Views.Behaviors
{
	using System;
	using System.Windows;
	using Microsoft.Xaml.Behaviors;

	public sealed class AdjustWindowBorderBehavior : Behavior<Window>
	{
		protected override void OnAttached()
		{
			// On Windows 10 and later the behaviour does nothing. On older versions it keeps a
			// 1-pixel border only while the window is in Normal state and removes it when the
			// window is maximized or minimized.
			var windowsVersion = Environment.OSVersion.Version.Major;
			if (windowsVersion >= 10)
			{
				return;
			}

			base.OnAttached();
			AssociatedObject.StateChanged += AdjustBorder;
		}

		protected override void OnDetaching()
		{
			// This repeats the attach check so that detaching never unsubscribes a handler that
			// was never added.
			var windowsVersion = Environment.OSVersion.Version.Major;
			if (windowsVersion >= 10)
			{
				return;
			}

			AssociatedObject.StateChanged -= AdjustBorder;
			base.OnDetaching();
		}

		private void AdjustBorder(object sender, EventArgs e)
		{
			var window = AssociatedObject;
			window.BorderThickness = window.WindowState == WindowState.Normal
				? new Thickness(1)
				: new Thickness(0);
		}
	}
}
