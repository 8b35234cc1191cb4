/*
 * Reads the stored install telemetry data and removes it in one call, returning it as a Maybe.
 */
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Service.Core.Setup
{
    public interface IInstallEventDataProvider
    {
        Maybe<InstallTelemetryData> RetrieveAndRemove();
    }
}
