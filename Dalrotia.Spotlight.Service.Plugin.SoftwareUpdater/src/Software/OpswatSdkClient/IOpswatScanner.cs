/*
 * Runs a timed asynchronous scan that reports integer progress and yields either found products or
 * an SDK error.
 */
namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient
{
    using System;
    using System.Threading.Tasks;
    using Dalrotia.Functional;
    using DevelopmentKit.Opswat.Oesis.Modules;

    internal interface IOpswatScanner
    {
        Task<Result<FoundProductsResult, OpswatSdkError>> ScanAsync(Action<int> progressReporter, TimeSpan timeout);
    }
}
