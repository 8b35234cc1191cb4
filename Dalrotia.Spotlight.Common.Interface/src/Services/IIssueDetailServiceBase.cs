using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Response;

namespace Dalrotia.Spotlight.Common.Interface.Services
{
    /// <summary>
    /// T must be a reference type implementing IIssueDetail; the caller picks which detail model it
    /// expects back.
    /// </summary>
    public interface IIssueDetailServiceBase
    {
        /// <summary>
        ///     Gets details about an issue and returns the correct view model.
        /// </summary>
        /// <param name="args"><see cref="SmartScannerGetDetailsArgs" /></param>
        /// <typeparam name="T"><see cref="IIssueDetail" /></typeparam>
        /// <returns><see cref="SmartScannerGetDetailsResponse{T}" /></returns>
        SmartScannerGetDetailsResponse<T> GetDetails<T>(SmartScannerGetDetailsArgs args) where T : class, IIssueDetail;
    }
}
