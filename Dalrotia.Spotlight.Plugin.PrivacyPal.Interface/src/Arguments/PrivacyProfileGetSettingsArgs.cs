/*
 * Asks for the rules of one privacy level in a given mode for a session.
 */
using Dalrotia.Spotlight.Common.Interface.Arguments;
using System;

namespace Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments
{
    /// <summary>
    /// The arguments for "PrivacyProfile.GetSettings" remote method.
    /// </summary>
    [Serializable]
    public class PrivacyProfileGetSettingsArgs : DefaultArgs, ISessionBoundArgs
    {
        #region Public properties

        public int SessionId { get; set; }

        /// <summary>
        /// If not set, this is Current (0), not None (-1).
        /// </summary>
        public PrivacyLevel Level { get; set; }

        /// <summary>
        /// If not set, this is PrivacyProfileMode.None, the member with value zero.
        /// </summary>
        public PrivacyProfileMode Mode { get; set; }

        #endregion Public properties
    }
}
