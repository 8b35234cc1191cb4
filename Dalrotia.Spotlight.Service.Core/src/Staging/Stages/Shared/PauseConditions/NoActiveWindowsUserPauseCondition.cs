/*
 * Converts the presence or absence of the current active user's settings into an optional pause
 * reason, using the settings factory's Maybe result.
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using DryIocAttributes;
using System.ComponentModel.Composition;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.Shared.PauseConditions
{
    [Export(typeof(INoActiveWindowsUserPauseCondition))]
    internal class NoActiveWindowsUserPauseCondition : INoActiveWindowsUserPauseCondition
    {
        private readonly ISettingsFactory _settingsFactory;

        public NoActiveWindowsUserPauseCondition(ISettingsFactory settingsFactory)
        {
            _settingsFactory = settingsFactory;
        }

        /// <summary>
        /// Pauses whenever no Windows user is logged on, since per-user settings cannot be read
        /// then.
        /// </summary>
        public Maybe<PauseReason> Evaluate()
        {
            Maybe<ISettings> currentActiveUser = _settingsFactory.GetCurrentActiveUser();
            // Match maps Some to None and None to NoActiveWindowsUser. The second branch relies on
            // an implicit conversion from PauseReason to Maybe<PauseReason>. The settings
            // themselves are ignored; only their presence counts.
            return currentActiveUser.Match((ISettings _) => Maybe<PauseReason>.None,
                () => PauseReason.NoActiveWindowsUser);
        }
    }
}
