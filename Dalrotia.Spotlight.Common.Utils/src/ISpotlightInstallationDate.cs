using System;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Common.Utils
{
    public interface ISpotlightInstallationDate
    {
        /// <summary>
        /// When the product was installed (UTC); None when that cannot be told.
        /// </summary>
        Maybe<DateTime> Value { get; }

        /// <summary>
        /// Time since the installation.
        /// </summary>
        Maybe<TimeSpan> ElapsedTime { get; }
    }
}
