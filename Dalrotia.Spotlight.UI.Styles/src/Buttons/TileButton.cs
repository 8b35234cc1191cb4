using System.Windows;
using System.Windows.Controls;

namespace Dalrotia.Spotlight.UI.Styles.Buttons
{
	/// <summary>
	/// A large tile-shaped button with an icon, a title and a description; the page that hosts it
	/// scales the three sizes with the window.
	/// </summary>
	public class TileButton : Button
	{
		public static readonly DependencyProperty IconSizeProperty =
			DependencyProperty.Register(nameof(IconSize), typeof(int), typeof(TileButton), new PropertyMetadata(50));

		public static readonly DependencyProperty TitleSizeProperty =
			DependencyProperty.Register(nameof(TitleSize), typeof(int), typeof(TileButton), new PropertyMetadata(18));

		public static readonly DependencyProperty DescriptionSizeProperty =
			DependencyProperty.Register(nameof(DescriptionSize), typeof(int), typeof(TileButton), new PropertyMetadata(14));

		public int IconSize
		{
			get => (int)GetValue(IconSizeProperty);
			set => SetValue(IconSizeProperty, value);
		}

		public int TitleSize
		{
			get => (int)GetValue(TitleSizeProperty);
			set => SetValue(TitleSizeProperty, value);
		}

		public int DescriptionSize
		{
			get => (int)GetValue(DescriptionSizeProperty);
			set => SetValue(DescriptionSizeProperty, value);
		}
	}
}
