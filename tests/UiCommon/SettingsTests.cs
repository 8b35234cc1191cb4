using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Settings;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Core.Ui.Resources;
using Dalrotia.Spotlight.UI.Common.Interface.Settings;
using Dalrotia.Spotlight.UI.Common.MainMenu;
using Dalrotia.Spotlight.UI.Common.Settings;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Resources.ColorScheme;
using Xunit;

namespace Spotlight.Tests.UiCommon
{
    public class SettingsTests
    {
        [Fact]
        public void SettingsItem_WritesEachChangeToTheService_AndKeepsItsValueWhenRefusedOrVetoed()
        {
            var service = new FakeSettingsService();
            var item = new SettingsItem(new FakeTranslator(), service, new Setting("Sound", true) { IsUacRequired = true }, "General");

            item.CurrentValue = false;
            Assert.Equal(false, item.CurrentValue);
            Assert.Equal(false, item.Setting.Value);
            Assert.Equal(("Sound", (object)false, "General", true), service.Writes.Single());

            service.Result = EResponse.Denied;
            item.CurrentValue = true;
            Assert.Equal(false, item.CurrentValue);

            service.Result = EResponse.Ok;
            item.CanBeChanged = name => name != "Sound";
            item.CurrentValue = true;
            Assert.Equal(false, item.CurrentValue);
            Assert.Equal(2, service.Writes.Count);
        }

        [Fact]
        public void SettingsInitializer_FillsItemsByName_AndGroupsByTheirLocId_OnlyWhenTheServiceAnswersOk()
        {
            var translator = new FakeTranslator();
            var service = new FakeSettingsService
            {
                Collection = new[]
                {
                    new Setting("Sound", true),
                    new Setting("Cookies", 1) { GroupLocId = "PrivacyGroup" },
                    new Setting("Updates", 2) { GroupLocId = "OtherGroup" }
                }
            };
            var groups = new Dictionary<string, string> { [nameof(SettingsPage.Privacy)] = "PrivacyGroup" };

            var page = new SettingsPage(translator);
            new SettingsInitializer(translator, service, "General") { SettingsGroups = groups }.Initialize(page);
            Assert.Equal(true, page.Sound.CurrentValue);
            Assert.Equal(new[] { "Cookies" }, page.Privacy.Select(i => i.Name));

            service.CollectionResult = EResponse.Error;
            var untouched = new SettingsPage(translator);
            new SettingsInitializer(translator, service, "General") { SettingsGroups = groups }.Initialize(untouched);
            Assert.Null(untouched.Sound.CurrentValue);
            Assert.Null(untouched.Privacy);
        }

        [Fact]
        public void CurrentUserSettings_ReportsAWriteTheStorageKept()
        {
            var storage = new FakeStorage();
            ICurrentUserSettings settings = new CurrentUserSettings(storage);
            var changes = new List<SettingChangeArgs>();
            settings.SettingChanged += (s, e) => changes.Add(e);

            Assert.True(settings.Write(SettingsSections.Customize, "ColorScheme", "Bright"));
            Assert.Equal("Bright", settings.Read(SettingsSections.Customize, "ColorScheme", "Dark"));
            Assert.Equal((SettingsSections.Customize, "ColorScheme"), (changes.Single().Section, changes.Single().Key));

            storage.Accepts = false;
            Assert.False(settings.Write(SettingsSections.Customize, "ColorScheme", "Dark"));
            Assert.Single(changes);
        }

        [Fact]
        public void ColorSchemeFeed_GivesALateSubscriberTheSchemeTheSelectorHolds()
        {
            var settings = new CurrentUserSettings(new FakeStorage());
            settings.Write(SettingsSections.UserInterface, "ColorScheme", "Dark");
            var schemes = new List<ColorScheme>();

            using (var provider = new ColorSchemeProvider(new ColorSchemeSelector(null, settings)))
            using (provider.Feed.Subscribe(schemes.Add))
            {
                Assert.Equal(ColorScheme.Dark, Assert.Single(schemes));
            }
        }

        private class SettingsPage : ViewModel
        {
            public SettingsPage(FakeTranslator translator) : base(null, translator)
            {
                Sound = new SettingsItem(translator, "Sound", "General");
            }

            public SettingsItem Sound { get; }

            public List<SettingsItem> Privacy { get; set; }
        }
    }
}
