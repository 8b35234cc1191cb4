/*
 * Status request; unlike the check arguments, it carries no session id.
 */
using Dalrotia.Spotlight.Common.Interface.Arguments;
using System;

namespace Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments
{
    /// <summary>
    /// The argument of "PrivacyProfile.GetStatus" remote method.
    /// </summary>
    [Serializable]
    public class PrivacyProfileStatusArgs : DefaultArgs
    {
        #region Public properties

        /// <summary>
        /// This is false unless the caller sets it.
        /// </summary>
        public bool ReadStatus { get; set; }

        #endregion Public properties
    }
}
