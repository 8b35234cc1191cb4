using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Response;
using System;

namespace Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Services
{
    /// <summary>
    /// Remote contract for checking, applying and reading privacy profiles.
    /// </summary>
    public interface IPrivacyProfileServiceBase
    {
        #region Check

        /// <summary>
        /// Raised with the matched level and the count of differing rules.
        /// </summary>
        event EventHandler<PrivacyProfileCheckDoneArgs> CheckFinished;

        /// <summary>
        /// Check the operating system to match with one of the privacy profiles.
        /// </summary>
        PrivacyProfileCheckResponse Check(PrivacyProfileCheckArgs args);

        #endregion Check

        #region Apply

        /// <summary>
        /// Raised when an apply has finished.
        /// </summary>
        event EventHandler<DefaultArgs> ApplyFinished;

        /// <summary>
        /// Applies a privacy profile in the noninteractive mode.
        /// </summary>
        DefaultResponse Apply(PrivacyProfileApplyArgs args);

        /// <summary>
        /// Reapplies the used profile in the noninteractive mode.
        /// </summary>
        DefaultResponse ReapplyCurrentProfile();

        #endregion Apply

        #region Get Settings

        /// <summary>
        /// Return the configuration of a privacy profile.
        /// </summary>
        PrivacyProfileGetSettingsResponse GetSettings(PrivacyProfileGetSettingsArgs args);

        #endregion Get Settings

        #region Synchronization

        /// <summary>
        /// Applies a single tuning rule.
        /// </summary>
        DefaultResponse Synchronize(PrivacyProfileSynchArgs args);

        #endregion Synchronization

        #region Get Current Profile

        /// <summary>
        /// Returns the current profile or the closes one.
        /// </summary>
        PrivacyProfileGetCurrentLevelResponse GetCurrentLevel();

        #endregion Get Current Profile

        #region Get ProfilesForLevel Profiles

        /// <summary>
        /// Takes check args, so the request is bound to the caller's session.
        /// </summary>
        PrivacyProfilesGetProfilesResponse GetAvailableProfiles(PrivacyProfileCheckArgs args);

        #endregion Get ProfilesForLevel Profiles

        #region Compare Current Profile

        /// <summary>
        /// Compares the system against the requested level and returns the issues found.
        /// </summary>
        PrivacyCompareCurrentLevelResponse CompareCurrentLevel(PrivacyProfileLevelArgs args);

        #endregion Compare Current Profile

        #region Status

        /// <summary>
        /// Reports the level, the mode, whether tuning is initialized and whether a restart is
        /// needed.
        /// </summary>
        PrivacyProfileGetStatusResponse GetStatus(PrivacyProfileStatusArgs args);

        #endregion Status
    }
}
