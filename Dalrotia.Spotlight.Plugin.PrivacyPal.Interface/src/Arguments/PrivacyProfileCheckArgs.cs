/*
 * Arguments for a profile check that is bound to a session through ISessionBoundArgs.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Arguments;

namespace Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments
{
    /// <summary>
    /// The arguments for "PrivacyProfile.Check" remote method.
    /// </summary>
    [Serializable]
    public class PrivacyProfileCheckArgs : DefaultArgs, ISessionBoundArgs
    {
        #region Public properties

        /// <summary>
        /// This is required by ISessionBoundArgs, and it is 0 when the caller does not set it.
        /// </summary>
        public int SessionId { get; set; }

        public bool SynchMode { get; set; }

        #endregion Public properties
    }
}
