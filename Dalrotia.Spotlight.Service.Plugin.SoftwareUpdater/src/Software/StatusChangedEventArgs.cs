/*
 * Event payload that carries the updater status reported with a change.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;

namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software
{
    public class StatusChangedEventArgs : EventArgs
    {
        public StatusChangedEventArgs(Status status)
        {
            Status = status;
        }

        public Status Status { get; }
    }
}
