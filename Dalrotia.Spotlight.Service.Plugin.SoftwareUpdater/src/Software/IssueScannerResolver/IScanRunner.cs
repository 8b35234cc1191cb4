/*
 * Defines an asynchronous scan bounded by a timeout; progress reporting and cancellation are
 * optional, defaulting to null and an uncancellable token.
 */
namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.IssueScannerResolver
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Dalrotia.Spotlight.Service.Plugin.Interface;

    internal interface IScanRunner
    {
        Task<ScanFinishedEventArgs> ScanAsync(TimeSpan timeout,  IProgress<ProgressEventArgs> progress = null, CancellationToken cancellationToken = default(CancellationToken));
    }
}
