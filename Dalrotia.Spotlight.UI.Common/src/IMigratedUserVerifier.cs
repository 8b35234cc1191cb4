/*
 * Reports, as a Maybe, whether the user was migrated within the given time span.
 */
using System;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.UI.Common;

public interface IMigratedUserVerifier
{
    Maybe<bool> WasMigratedWithin(TimeSpan timeSpan);
}
