/*
 * Running-UI detector that reports no applications at all: every call returns the shared empty
 * string array, so callers always receive an empty collection.
 */
using System;
using System.Collections.Generic;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Updater.Installers.RunningUiApplicationDetectors;

[ExportEx(typeof(IRunningUiApplicationDetector))]
internal sealed class FallbackUpdaterRunningUiApplicationDetector : IRunningUiApplicationDetector
{
    public IReadOnlyCollection<string> GetUiApplicationsRunning()
    {
        return Array.Empty<string>();
    }
}
