/*
 * Starts an update from a given download server, with an option to force it. StatusChanged reports
 * progress, UpdateFinished the outcome and RebootNeeded a required restart.
 */
using System;
using Dalrotia.EndpointProtection;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk.Interfaces
{
    public interface IUpdaterApi
    {
        /// <summary>
        /// The Maybe lets a status change be raised without a status value.
        /// </summary>
        event EventHandler<Maybe<UpdateStatus>> StatusChanged;
        event EventHandler<UpdateResult> UpdateFinished;
        event EventHandler RebootNeeded;

        Result<bool, EpSdkError> IsUpdateRunning();
        Result<DateTime, EpSdkError> LastSuccessfulUpdate();
        Result<bool, EpSdkError> StartUpdate(string downloadServer, bool forceUpdate);
    }
}
