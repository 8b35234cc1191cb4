/*
 * An immutable record of a completed scan that copies id, args and queued time from the running
 * scan and stamps its finish time from the clock when built. It offers no transitions, unlike the
 * cancelled and failed states.
 */
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scan.Models;

// ReSharper disable once CheckNamespace
namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.ScanQueue.States
{
    internal class FinishedScan : IFinishedScan
    {
        public FinishedScan(IRunningScan from, ScanFinishedDto result, IClock clock)
        {
            Id = from.Id;
            Args = from.Args;
            QueuedTimestamp = from.QueuedTimestamp;
            // The finish time is the clock reading when this state is constructed.
            FinishedTimestamp = clock.Now;
            Result = result;
        }

        public ScanFinishedDto Result { get; }
        public string Id { get; }
        public AntivirusScanArgs Args { get; }
        public System.DateTime QueuedTimestamp { get; }
        public System.DateTime FinishedTimestamp { get; }
    }
}
