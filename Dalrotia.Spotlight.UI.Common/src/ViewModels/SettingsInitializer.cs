/*
 * Fills a settings view model's properties from one settings collection fetched for the provider
 * key. SettingsItem properties that already hold an item are matched to settings by name and
 * initialized in place. List<SettingsItem> properties are replaced by new items from the group
 * named for that property in SettingsGroups. Items are wired to the SettingChanged forwarder, and
 * single items also get SettingCanBeChanged. If the fetch does not return Ok, nothing is touched.
 */
using System;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Services;
using System.Collections.Generic;
using System.Reflection;

namespace Dalrotia.Spotlight.UI.Common.ViewModels
{
    public sealed class SettingsInitializer
    {
        private readonly ITranslator _translator;
        private readonly ISettingsServiceClient _settingsService;
        private readonly string _settingsProviderKey;

        /// <summary>
        /// Keys are names of the view model's List&lt;SettingsItem&gt; properties and values are
        /// compared with GroupLocId; each such property needs a key, because the lookup uses the
        /// indexer.
        /// </summary>
        public Dictionary<string, string> SettingsGroups { get; set; }

        public Action<object, System.ComponentModel.PropertyChangedEventArgs> SettingChanged { get; set; }

        public Func<string, bool> SettingCanBeChanged { get; set; }

        public SettingsInitializer(ITranslator translator, ISettingsServiceClient settingsService, string settingsProviderKey)
        {
            _translator = translator;
            _settingsService = settingsService;
            _settingsProviderKey = settingsProviderKey;
        }

        public void Initialize(ViewModel settingsViewModel)
        {
            var getSettingsResponse = _settingsService.GetSettingsCollection(new Dalrotia.Spotlight.Common.Interface.Arguments.GetSettingsCollectionArgs(_settingsProviderKey));

            if (!getSettingsResponse.Response.Equals(Dalrotia.Spotlight.Common.Interface.Response.EResponse.Ok))
            {
                return;
            }

            // Materialized once so both passes search the same snapshot.
            var settings = getSettingsResponse.Value.ToArray();

            InitializeSingleSettings(settingsViewModel, settings);

            // Single items are set up on every Ok response; the group pass runs only when a group
            // map was given.
            if(SettingsGroups == null)
            {
                return;
            }

            InitializeGroupSettings(settingsViewModel, settings);
        }

        private void InitializeSingleSettings(ViewModel viewModel, Dalrotia.Spotlight.Common.Interface.Settings.Setting[] settings)
        {
            foreach (var property in viewModel.GetType().GetProperties()
                .Where(item => item.PropertyType == typeof(SettingsItem)))
            {
                var settingItem = (SettingsItem)property.GetValue(viewModel);

                if (settingItem != null)
                {
                    // The first setting with an equal name wins; an item with no matching setting
                    // keeps its state and gets no wiring.
                    var setting = settings.FirstOrDefault(item => item.Name == settingItem.Name);

                    if (setting != null)
                    {
                        settingItem.InitFromSetting(setting, _settingsService);
                        // Assigned after InitFromSetting, so the predicate cannot block the value
                        // loaded from the service.
                        settingItem.CanBeChanged = SettingCanBeChanged;
                        if (SettingChanged != null)
                        {
                            settingItem.PropertyChanged += (sender, args) => SettingChanged(sender, args);
                        }

                        // Raised after subscribing, so SettingChanged also hears the loaded value.
                        settingItem.RaisePropertiesChanged();
                    }
                }
            }
        }

        private void InitializeGroupSettings(ViewModel viewModel, Dalrotia.Spotlight.Common.Interface.Settings.Setting[] settings)
        {
            foreach (var propertyInfo in viewModel.GetType().GetProperties()
                .Where(item => item.PropertyType == typeof(List<SettingsItem>)))
            {
                // Each call builds fresh items; groups with no matching settings become empty
                // lists.
                var settingsGroup = settings.Where(item => item.GroupLocId == SettingsGroups[propertyInfo.Name])
                    .Select(item => new SettingsItem(_translator, _settingsService, item, _settingsProviderKey)).ToList();


                propertyInfo.SetValue(viewModel, settingsGroup);

                // Group items get no CanBeChanged, and they raise their initial notification only
                // when a SettingChanged forwarder exists.
                if (SettingChanged != null)
                {
                    settingsGroup.ForEach(item =>
                    {
                        item.PropertyChanged += (sender, args) => SettingChanged(sender, args);
                        item.RaisePropertiesChanged();
                    });
                }               
            }
        }
    }
}
