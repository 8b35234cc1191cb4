using System;
using System.IO;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Timer;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Utils
{
    /// <summary>
    /// The installation date is the time the installer created the service program file.
    /// </summary>
    [ExportEx(typeof(ISpotlightInstallationDate))]
    public class SpotlightInstallationDate : ISpotlightInstallationDate
    {
        private readonly IClock _clock;

        public SpotlightInstallationDate(IClock clock)
        {
            _clock = clock;
        }

        public Maybe<DateTime> Value => File.Exists(ProductDefinitions.ServicePath)
            ? File.GetCreationTimeUtc(ProductDefinitions.ServicePath)
            : Maybe<DateTime>.None;

        public Maybe<TimeSpan> ElapsedTime => Value.Select(date => _clock.UtcNow - date);
    }
}
