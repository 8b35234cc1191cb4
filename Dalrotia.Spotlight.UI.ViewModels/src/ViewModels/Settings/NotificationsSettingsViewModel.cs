/*
 * Holds whether notification settings are enabled and the chosen notification level, with the
 * level persisted through the settings service under the Notifications provider. Enablement
 * follows the license feed: each pushed license sets IsEnabled to whether it is paid, and the
 * subscription is registered for disposal with the view model. The stored level is read once at
 * construction, and if that read fails the field keeps Alert.
 */
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils.Notifications;
using Dalrotia.Spotlight.Core.Ui.Licensing;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Functional;
using System.ComponentModel.Composition;
using System;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Extensions;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Settings
{
    [Export]
    public class NotificationsSettingsViewModel : ViewModel
    {
        private readonly ISettingsServiceClient _client;

        private bool _isEnabled;
        private NotificationLevel _notificationLevel = NotificationLevel.Alert;

        public NotificationsSettingsViewModel(
            ISettingsServiceClient client,
            ILicenseModel licenseModel)
        {
            this._client = client;

            RegisterDisposable(
                licenseModel.LicenseFeed.Subscribe(
                    l =>
                    {
                        IsEnabled = l.IsPaid();
                    }));

            // MatchSome runs only when the read succeeded. The property name is passed explicitly
            // because this call is made from the constructor, not from inside the property.
            GetNotificationLevel().MatchSome(
                level =>
                    SetProperty(ref _notificationLevel, level, nameof(NotificationLevel)));
        }

        public bool IsEnabled
        {
            get => this._isEnabled;
            private set => SetProperty(ref _isEnabled, value);
        }

        public NotificationLevel NotificationLevel
        {
            get => _notificationLevel;
            set
            {
                // Kept so the value can be restored if the write fails.
                var prevValue = _notificationLevel;
                // Returns early when the value is unchanged, so no service call is made.
                if (!SetProperty(ref _notificationLevel, value))
                {
                    return;
                }

                var response = _client.SetSetting(
                    new SetSettingArgs<NotificationLevel>
                    {
                        SettingsProviderKey = "Notifications",
                        Name = "NotificationLevel",
                        Value = value,
                    });

                // The field was already set before the write; on failure this puts prevValue back
                // and raises change again, e.g. Alert to another level and back to Alert.
                SetProperty(
                    ref _notificationLevel,
                    response.Response == EResponse.Success ? value : prevValue);
            }
        }

        private Maybe<NotificationLevel> GetNotificationLevel()
        {
            var result = _client.GetSetting<NotificationLevel>(
                new GetSettingArgs
                {
                    SettingsProviderKey = "Notifications",
                    Name = "NotificationLevel",
                });

            // A failed read maps to None, so the constructor keeps its default.
            return result.Response != EResponse.Success
                ? Maybe.None
                : Maybe.Some(result.Value);
        }
    }
}
