using System.Collections.Generic;

namespace Dalrotia.Spotlight.Common.Updater.Installers.RunningUiApplicationDetectors;

public interface IRunningUiApplicationDetector
{
    /// <summary>
    /// Empty when no UI program is running.
    /// </summary>
    IReadOnlyCollection<string> GetUiApplicationsRunning();
}
