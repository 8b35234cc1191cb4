/*
 * Runs a scan and then resolves the issues it found. StartScan and StartResolve return only a
 * DefaultResponse. Progress and results come through ScanStarted, ScanProgressChanged,
 * ScanStepFinished and ScanFinished, then ResolveProgressChanged and ResolveFinished, so subscribe
 * before starting. Details are fetched per issue with GetDetails, whose T must be named at the
 * call because it appears only in the return type.
 */
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Response;
using System;

namespace Dalrotia.Spotlight.Common.Interface.Services
{
    public interface ISmartScannerServiceBase
    {
        event EventHandler<DefaultArgs> ScanStarted;
        event EventHandler<SmartScannerScanProgressArgs> ScanProgressChanged;
        event EventHandler<SmartScannerScanStepFinishedArgs> ScanStepFinished;
        event EventHandler<SmartScannerScanFinishedArgs> ScanFinished;

        event EventHandler<SmartScannerResolveProgressArgs> ResolveProgressChanged;
        event EventHandler<SmartScannerResolveFinishedArgs> ResolveFinished;

        /// <summary>
        /// Carries only DefaultArgs; call GetSupportedIssueTypes to read the new set.
        /// </summary>
        event EventHandler<DefaultArgs> SupportedIssueTypesChanged;

        DefaultResponse StartScan(SmartScannerStartScanArgs args);
        DefaultResponse CancelScan();

        /// <summary>
        ///     Gets details about an issue and returns the correct view model.
        /// </summary>
        /// <param name="args"><see cref="SmartScannerGetDetailsArgs" /></param>
        /// <typeparam name="T"><see cref="IIssueDetail" /></typeparam>
        /// <returns><see cref="SmartScannerGetDetailsResponse{T}" /></returns>
        SmartScannerGetDetailsResponse<T> GetDetails<T>(SmartScannerGetDetailsArgs args) where T : class, IIssueDetail;

        DefaultResponse StartResolve(SmartScannerStartResolveArgs args);

        SupportedIssueTypesResponse GetSupportedIssueTypes();
    }
}
