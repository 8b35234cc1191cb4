/*
 * Reads the background scanner's findings and clears them. ClearResults returns only a
 * DefaultResponse status.
 */
using Dalrotia.Spotlight.Common.Interface.Response;

namespace Dalrotia.Spotlight.Common.Interface.Services
{
    public interface IBackgroundScannerServiceBase
    {
        DefaultResponse ClearResults();
        BackgroundScannerGetFindingsResponse GetFindings();
    }
}
