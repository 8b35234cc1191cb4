/*
 * Hosts the profile selector and rescales its tile buttons when the control's size changes. Tile
 * dimensions follow the scale directly, while text grows at half that rate.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Dalrotia.Spotlight.UI.Plugin.PrivacyPal.ViewModels.PrivacyProfile;

namespace Dalrotia.Spotlight.UI.Plugin.PrivacyPal.Views.PrivacyProfile
{
    /// <summary>
    /// Interaction logic for PrivacyProfileSelector.xaml
    /// </summary>
    [Export]
    public partial class PrivacyProfileSelector : UserControl
    {
        /// <summary>
        /// Reference size at which the scale is 1.
        /// </summary>
        private readonly Size _defaultSize = new Size(890, 594);
        /// <summary>
        /// Last scale applied. It starts at 1, so a first resize within 0.1 of the reference size
        /// changes nothing.
        /// </summary>
        private double _currentRatio = 1;

        /// <summary>
        /// Initializes a new instance of the PrivacyProfileSelector class
        /// </summary>
        /// <param name="viewModel"> Model to be binded with this view </param>
        public PrivacyProfileSelector(PrivacyProfileSelectorViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            var ratioHeight = ActualHeight / _defaultSize.Height;
            var ratioWidth = ActualWidth / _defaultSize.Width;
            // The smaller ratio keeps tiles fitting both dimensions: 1780×594 gives width 2 and
            // height 1, so the scale is 1.
            var ratio = Math.Min(ratioHeight, ratioWidth);

            // Upper cap only, so sizes below the reference shrink the tiles.
            if (ratio > 1.5)
            {
                ratio = 1.5;
            }

            // Changes are measured against the last applied scale, so slow drift still triggers
            // once the gap reaches 0.1.
            if (Math.Abs(ratio - _currentRatio) < 0.1)
            {
                return;
            }

            _currentRatio = ratio;
            var increment = ratio - 1;
            // For ratio 1.5: tiles 270×360, icon 75, textRatio 1.25, title 22, description 17.
            var textRatio = 1 + increment / 2;
            for (var i = 0; i < TilesPanel.Children.Count; i++)
            {
                if (TilesPanel.Children[i] is Styles.Buttons.TileButton button)
                {
                    button.Height = 180 * ratio;
                    button.Width = 240 * ratio;
                    button.IconSize = (int)(50 * ratio);
                    button.TitleSize = (int)(18 * textRatio);
                    button.DescriptionSize = (int)(14 * textRatio);
                }
            }
        }
    }
}
