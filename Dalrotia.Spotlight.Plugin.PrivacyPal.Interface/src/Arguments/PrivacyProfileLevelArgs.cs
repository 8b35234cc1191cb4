/*
 * Names the level that the current settings are compared against for a session.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Arguments;

namespace Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments
{
    /// <summary>
    /// The argument of "PrivacyProfile.CompareCurrentLevel".
    /// </summary>
    [Serializable]
    public class PrivacyProfileLevelArgs : DefaultArgs, ISessionBoundArgs
    {
        #region Public properties

        public int SessionId { get; set; }

        /// <summary>
        /// High shares Top's value of 12, so the receiver cannot tell these two apart.
        /// </summary>
        public PrivacyLevel Level { get; set; }

        #endregion Public properties
    }
}
