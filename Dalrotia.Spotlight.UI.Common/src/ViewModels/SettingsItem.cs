/*
 * Wraps one named setting for binding. CurrentValue is what the UI edits, and Setting holds the
 * last accepted value. With a settings service attached, each change is written through SetSetting
 * at once, and Setting.Value follows only on Ok. Without a service, changes stay in CurrentValue
 * until ConfirmChange copies or reverts them. Text and ToolTip are translated from loc ids and
 * re-raised on each language change until Dispose ends that subscription.
 */
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Services;
using System;
using System.Reactive;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Settings;

namespace Dalrotia.Spotlight.UI.Common.ViewModels
{
    public sealed class SettingsItem: NotifyPropertyChangedBase, IDisposable
    {
        private readonly string _settingsProviderKey;
        private readonly IDisposable _languageSubscription;
        private readonly ITranslator _translator;

        private ISettingsServiceClient _settingsService;

        private object _currentValue;
        private string _customLocId;

        public string Name { get; }

        /// <summary>
        /// CustomLocId takes precedence over the setting's own loc id.
        /// </summary>
        public string Text => _translator.Translate(_customLocId ?? Setting?.LocId);

        /// <summary>
        /// The tool tip key is the loc id with "ToolTip" appended, e.g. "Brightness" becomes
        /// "BrightnessToolTip".
        /// </summary>
        public string ToolTip => Setting?.LocId != null ? _translator.Translate($"{Setting.LocId}ToolTip") : null;

        public Setting Setting { get; private set; }

        public Func<string, bool> CanBeChanged { get; set; }

        /// <summary>
        /// Items built this way have no Setting or service until InitFromSetting is called.
        /// </summary>
        public SettingsItem(ITranslator translator, string settingName, string settingsProviderKey)
        {
            Name = settingName;
            _settingsProviderKey = settingsProviderKey;
            _translator = translator;
            _languageSubscription = translator.LanguageChangeFeed.Subscribe(_ =>
            {
                RaisePropertyChanged(nameof(Text));
                RaisePropertyChanged(nameof(ToolTip));
            });
        }

        public SettingsItem(ITranslator translator, ISettingsServiceClient settingsService, Setting setting, string settingsProviderKey) :
            this(translator, setting.Name,  settingsProviderKey)
        {
            // The value is assigned before the service is stored, so this first assignment is not
            // written back through SetSetting.
            CurrentValue = setting.Value;
            Setting = setting;
            _settingsService = settingsService;
        }

        internal void InitFromSetting(Setting setting, ISettingsServiceClient settingsService)
        {
            Setting = setting;
            // If no service was attached before, this assignment also runs before the service is
            // stored and is not written back.
            CurrentValue = setting.Value;
            _settingsService = settingsService;
        }

        public object CurrentValue
        {
            get => _currentValue;
            set
            {
                // This compares object references, so two separately boxed equal values, such as
                // two boxed 5s, count as a change.
                if (CurrentValue == value )
                {
                    return;
                }

                // Without a predicate every change is allowed; a refused change keeps the old
                // value and raises nothing.
                var canBeChanged = CanBeChanged?.Invoke(Name) ?? true;

                if (!canBeChanged)
                {
                    return;
                }

                if (InstantChangeSetting)
                {
                    // A failed write returns before the backing field changes, so CurrentValue
                    // keeps the old value.
                    if (TryToSetValue(value))
                    {
                        Setting.Value = value;
                    }
                    else
                    {
                        return;
                    }
                }

                SetProperty(ref _currentValue, value);
            }
        }

        public string CustomLocId { 
            get => _customLocId; 
            set
            {
                _customLocId = value;
                RaisePropertyChanged(nameof(Text));
            }
        }

        /// <summary>
        /// Confirming copies the edit into Setting.Value without calling the service; rejecting
        /// restores the backing field from Setting and notifies the UI.
        /// </summary>
        public void ConfirmChange(bool confirmed)
        {
            if (confirmed)
            {
                Setting.Value = _currentValue;
            }
            else
            {
                _currentValue = Setting.Value;
                RaisePropertyChanged(nameof(CurrentValue));
            }
        }

        public void RaisePropertiesChanged()
        {
            RaisePropertyChanged(nameof(CurrentValue));
        }

        public void ReloadSetting<T>()
        {
            if(_settingsService == null)
            {
                return;   
            }

            var response = _settingsService.GetSetting<T>(new GetSettingArgs
            {
                SettingsProviderKey = _settingsProviderKey,
                Name = Name
            });

            if (response.IsSuccess())
            {
                // The backing field is set directly, bypassing CanBeChanged and the write-back in
                // the setter; without a service or on failure the value is left unchanged.
                _currentValue = response.Value;
                RaisePropertyChanged(nameof(CurrentValue));
            }
        }

        public void Dispose()
        {
            _languageSubscription?.Dispose();
        }

        #region private

        bool InstantChangeSetting => _settingsService != null;

        /// <summary>
        /// Called from the CurrentValue setter, T is object; IsUacRequired is taken from the
        /// current Setting.
        /// </summary>
        private bool TryToSetValue<T>(T value)
        {
            if (_settingsService == null)
            {
                return false;
            }

            var response = _settingsService.SetSetting(new SetSettingArgs<T>
            {
                SettingsProviderKey = _settingsProviderKey,
                Name = Name,
                Value = value,
                IsUacRequired = Setting.IsUacRequired,
            });

            return response.Response == EResponse.Ok;
        }
        

        #endregion
    }
}
