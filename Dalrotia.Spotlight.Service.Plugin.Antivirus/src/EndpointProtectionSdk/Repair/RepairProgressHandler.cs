/*
 * Wraps an installer ProgressHandler and calls the step callback only when the reported step
 * differs from the previous one.
 */
#nullable enable

using System;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Service.Core.Installer;
using System.Threading;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk.Repair;

class RepairProgressHandler
{
    public ProgressHandler Handler { get; }

    private readonly Action<InstallationProgressStep>? _stepChanged;
    private int _currentStep = -1;

    public RepairProgressHandler(Action<InstallationProgressStep>? stepChanged)
    {
        _stepChanged = stepChanged;
        Handler = new ProgressHandler(HandleProgress);
    }

    private void HandleProgress(InstallationProgress progress)
    {
        // Exchange returns the old step, and _currentStep is then read as the new one, so repeated
        // reports of the same step fire once. The initial value of -1 makes the first report fire.
        if (Interlocked.Exchange(ref _currentStep, (int)progress.Step) != _currentStep)
        {
            _stepChanged?.Invoke((InstallationProgressStep)_currentStep);
        }
    }
}
