using System;
using System.Collections.Generic;
using System.Globalization;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.UI.Resources;
using Dalrotia.Spotlight.UI.Resources.ColorScheme;
using Xunit;
using ColorScheme = Dalrotia.Spotlight.Common.ProductLabel.Base.ColorScheme;

namespace Spotlight.Tests.UiResources
{
    public class LanguageAndColorSchemeTests
    {
        [Fact]
        public void UiLanguageStorage_KeepsTheUserLanguageInTheRegistry()
        {
            var storage = new UiLanguageStorage();

            try
            {
                storage.CreateUserSetting(new CultureInfo("it-IT"));

                Assert.Equal("it-IT", storage.ReadUserSetting().Name);
            }
            finally
            {
                // The UI's translation manager starts in the stored language.
                using (var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(ProductDefinitions.UserRegKey.Substring(@"HKEY_CURRENT_USER\".Length) + @"\UserInterface", true))
                {
                    key?.DeleteValue("UiLanguage", false);
                }
            }
        }

        [Fact]
        public void ColorScheme_IsTheStoredOne_DarkWhenUnknown_AndSettingItAgainChangesNothing()
        {
            var settings = new UserSettings();
            var selector = new ColorSchemeSelector(null, settings);
            var changes = new List<ColorScheme>();
            selector.ColorSchemeChanged += (_, scheme) => changes.Add(scheme);

            Assert.Equal(ColorScheme.Dark, selector.ActiveColorScheme);
            settings.Write(SettingsSections.UserInterface, "ColorScheme", "Sepia");
            Assert.Equal(ColorScheme.Dark, selector.ActiveColorScheme);
            settings.Write(SettingsSections.UserInterface, "ColorScheme", "Bright");
            Assert.Equal(ColorScheme.Bright, selector.ActiveColorScheme);

            settings.Writes = 0;
            selector.ActiveColorScheme = ColorScheme.Bright;
            Assert.Equal(0, settings.Writes);
            Assert.Empty(changes);
        }

        private sealed class UserSettings : IUserSettings
        {
            private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

            public int Writes { get; set; }

            public T Read<T>(SettingsSections section, string entryName, T defaultValue = default) =>
                _values.TryGetValue(section + entryName, out var value) ? (T)value : defaultValue;

            public Maybe<T> Read<T>(SettingsSections section, string entryName) => throw new NotSupportedException();

            public IEnumerable<RawSetting> ReadAll(SettingsSections section) => throw new NotSupportedException();

            public bool Write<T>(SettingsSections section, string entryName, T value)
            {
                Writes++;
                _values[section + entryName] = value;
                return true;
            }

            public bool Delete(SettingsSections section, string entryName) => _values.Remove(section + entryName);
        }
    }
}
