/*
 * Carries the outcome of comparing the current settings with a requested level.
 */
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments;
using System;
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Response
{
    /// <summary>
    /// The result of "PrivacyProfile.CompareCurrentLevel".
    /// </summary>
    [Serializable]
    public class PrivacyCompareCurrentLevelResponse : DefaultResponse
    {
        /// <summary>
        /// Not created here, so it stays null until the service assigns a list.
        /// </summary>
        public List<int> Issues { get; set; }
    }
}
