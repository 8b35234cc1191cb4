/*
 * Running-UI detector built on a general running-application detector and a fixed list of two UI
 * file names taken from product definitions.
 */
using Dalrotia.Spotlight.Common.Utils;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Updater.Installers.RunningUiApplicationDetectors;

[ExportEx(typeof(IRunningUiApplicationDetector))]
internal sealed partial class SpotlightRunningUiApplicationDetector : IRunningUiApplicationDetector
{
    private readonly IRunningApplicationDetector _runningApplicationDetector;

    /// <summary>
    /// The main UI and messaging UI file names, both read from ProductDefinitions constants.
    /// </summary>
    private readonly string[] _uiApplications =
    {
        ProductDefinitions.MainUiFileName,
        ProductDefinitions.MessagingUiFileName,
    };

    public SpotlightRunningUiApplicationDetector(IRunningApplicationDetector runningApplicationDetector)
    {
        _runningApplicationDetector = runningApplicationDetector;
    }
}
