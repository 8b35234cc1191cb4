using System.Collections.Generic;
using System.Linq;

namespace Dalrotia.Spotlight.Common.Updater.Installers.RunningUiApplicationDetectors;

internal sealed partial class SpotlightRunningUiApplicationDetector
{
    /// <summary>
    /// The product's UI programs (main window, message windows) that run now, by file name.
    /// </summary>
    public IReadOnlyCollection<string> GetUiApplicationsRunning()
    {
        return _uiApplications.Where(_runningApplicationDetector.IsApplicationRunning).ToArray();
    }
}
