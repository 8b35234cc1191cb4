/*
 * Reports whether the update notification has never been shown to the active user, by checking for
 * a first-shown timestamp in that user's MSI installation-data settings; each call reads settings
 * afresh.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.State.Settings;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.UpdateNotification.Conditions
{
    /// <summary>
    /// ExportEx registers the class with DryIoc under its interface, so consumers receive it
    /// through injection.
    /// </summary>
    [ExportEx(typeof(IUpdateNotificationWasNeverShownCondition))]
    internal class UpdateNotificationWasNeverShownCondition : IUpdateNotificationWasNeverShownCondition
    {
        private readonly ISettingsFactory _settingsFactory;

        public UpdateNotificationWasNeverShownCondition(ISettingsFactory settingsFactory)
        {
            _settingsFactory = settingsFactory;
        }

        public bool IsMet()
        {
            var activeUser = _settingsFactory.GetCurrentActiveUser();

            // Once a first-shown time is stored the stage stays inactive for that user; no active
            // user counts as met.
            return activeUser.Match(uiUserSettings => uiUserSettings.Read<DateTime?>(SettingsSections.MsiInstallationData, "UpdateNotificationFirstShownUtc") == null, () => true);
        }
    }
}
