/*
 * Keeps the WPF application's merged resource dictionaries in step with a color scheme stored in
 * user settings. The getter reads the setting on every access. The setter swaps the dictionaries,
 * saves the scheme's name and raises ColorSchemeChanged. Initialize loads the stored scheme's
 * dictionaries and needs a running Application.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Core.Enums;

namespace Dalrotia.Spotlight.UI.Resources.ColorScheme
{
    using ColorScheme = Dalrotia.Spotlight.Common.ProductLabel.Base.ColorScheme;

    public class ColorSchemeSelector : IColorSchemeSelector
    {
        private readonly IResourceProvider _resourceSelector;
        private readonly ISettings _settings;

        public ColorSchemeSelector(IResourceProvider resourceSelector, IUserSettings settings)
        {
            _resourceSelector = resourceSelector;
            _settings = settings;
        }

        public event EventHandler<ColorScheme> ColorSchemeChanged;

        public ColorScheme ActiveColorScheme
        {
            get => GetActiveColorScheme();
            set => SetActiveColorScheme(value);
        }

        /// <summary>
        /// Lists every value of the ColorScheme enum, not only schemes the resource provider has
        /// dictionaries for.
        /// </summary>
        public IEnumerable<ColorScheme> AvailableColorSchemes => EnumValues.GetAll<ColorScheme>();

        public void Initialize()
        {
            var color = GetActiveColorScheme();
            // Passing the same scheme as old and new removes any of its dictionaries already
            // merged before adding them again.
            ApplyResources(color, color);
        }

        private ColorScheme GetActiveColorScheme()
        {
            // A missing entry reads as the name of Dark, and stored text that fails to parse also
            // falls back to Dark.
            var loadResult = EnumValues.TryParse(
                _settings.Read(SettingsSections.UserInterface, "ColorScheme", nameof(ColorScheme.Dark)),
                out ColorScheme storedValue);
            return loadResult ? storedValue : ColorScheme.Dark;
        }

        private void SetActiveColorScheme(ColorScheme newColorScheme)
        {
            var oldColorScheme = GetActiveColorScheme();

            // Setting the scheme already stored does nothing: no resource swap, no write and no
            // event.
            if (oldColorScheme != newColorScheme)
            {
                // Resources are swapped before the setting is written, so if ApplyResources
                // throws, the stored scheme and listeners stay unchanged.
                ApplyResources(oldColorScheme, newColorScheme);
                _settings.Write(SettingsSections.UserInterface, "ColorScheme", newColorScheme.ToString());
                ColorSchemeChanged?.Invoke(this, newColorScheme);
            }
        }

        /// <summary>
        /// Removes each dictionary the provider gives for the old scheme, then appends those for
        /// the new one; throws InvalidOperationException when Application.Current is null.
        /// </summary>
        private void ApplyResources(ColorScheme oldScheme, ColorScheme newScheme)
        {
            var application = Application.Current;
            if (application == null)
            {
                throw new InvalidOperationException("Failed to apply resources: Application is not available");
            }

            var mergedResources = application.Resources.MergedDictionaries;
            var oldResources = _resourceSelector.GetResources(oldScheme);
            var newResources = _resourceSelector.GetResources(newScheme);

            foreach (var oldRes in oldResources)
            {
                mergedResources.Remove(oldRes);
            }

            foreach (var newRes in newResources)
            {
                mergedResources.Add(newRes);
            }
        }
    }
}
