/*
 * Exposes an active flag, a change event and per-source query parameters.
 */
using System;
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Common.Utils.Experiments
{
    /// <summary>
    /// NotificationMessage aliases Ipm, sharing its underlying value zero.
    /// </summary>
    public enum RtpBannerSource { Ipm, Quarantine, NotificationMessage = Ipm }

    public interface IRtpBannerContext
    {
        event EventHandler Changed;

        bool IsActive { get; }

        IReadOnlyDictionary<string, string> GetQueryParams(RtpBannerSource source);
    }
}
