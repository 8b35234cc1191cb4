/*
 * Declares a start/stop reporter whose observable stream pairs a percentage with the current scan
 * state.
 */
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;
using System;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.Services
{
    public interface IProgressReporter
    {
        IObservable<(int percentage, ScanState scanState)> Progress { get; }

        void Start();

        void Stop();
    }
}
