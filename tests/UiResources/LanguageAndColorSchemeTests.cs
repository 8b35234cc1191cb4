using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Reflection.Emit;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.UI.Resources;
using Dalrotia.Spotlight.UI.Resources.ColorScheme;
using Dalrotia.Spotlight.UI.ViewModels.Helper.Url;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.MainMenu;
using Spotlight.Tests.UiPrograms;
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

        /// <summary>
        /// The main menu's Prime/Pro icon and the web pages' theme follow the scheme under the section that the selector
        /// writes it to: the section loaded with the key "ColorScheme", read from the IL, as the selector's write and the
        /// main menu need WPF, which does not run here.
        /// </summary>
        [Fact]
        public void ColorScheme_IsReadUnderTheSectionTheSelectorWritesItTo()
        {
            var written = ColorSchemeSection(typeof(ColorSchemeSelector).GetMethod("SetActiveColorScheme", BindingFlags.Instance | BindingFlags.NonPublic));

            Assert.Equal(SettingsSections.UserInterface, written);
            Assert.Equal(written, ColorSchemeSection(typeof(MainMenuViewModel).GetMethod("OnSettingChanged", BindingFlags.Instance | BindingFlags.NonPublic)));
            Assert.Equal(written, ColorSchemeSection(typeof(ExtendedUrlQueryBuilder).GetMethod(nameof(ExtendedUrlQueryBuilder.AddTheme))));
        }

        /// <summary>The section constant last loaded before the key "ColorScheme" in a method.</summary>
        private static SettingsSections? ColorSchemeSection(MethodInfo method)
        {
            int? section = null;
            foreach (var (code, il, operand) in PageViewTests.Instructions(method))
            {
                if (code == OpCodes.Ldc_I4_S || code == OpCodes.Ldc_I4)
                {
                    section = code == OpCodes.Ldc_I4 ? BitConverter.ToInt32(il, operand) : (sbyte)il[operand];
                }
                else if (code == OpCodes.Ldstr && method.Module.ResolveString(BitConverter.ToInt32(il, operand)) == "ColorScheme")
                {
                    return (SettingsSections?)section;
                }
            }

            return null;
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
