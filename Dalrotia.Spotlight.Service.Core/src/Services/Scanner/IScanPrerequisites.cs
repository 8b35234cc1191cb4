/*
 * Prepares the user session with the given id for either a scan or a resolve.
 */
namespace Dalrotia.Spotlight.Service.Core.Services.Scanner
{
    public interface IScanPrerequisites
    {
        void PrepareForScan(int sessionId);
        void PrepareForResolve(int sessionId);
    }
}
