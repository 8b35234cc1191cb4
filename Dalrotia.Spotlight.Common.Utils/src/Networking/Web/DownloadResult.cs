/*
 * An immutable download outcome: the status and the file name, both fixed by the constructor and
 * exposed read-only.
 */
namespace Dalrotia.Spotlight.Common.Utils.Networking.Web
{
    public class DownloadResult
    {
        public DownloadResult(DownloadStatus status, string originalDownloadedFileName)
        {
            Status = status;
            OriginalDownloadedFileName = originalDownloadedFileName;
        }

        public DownloadStatus Status { get; }

        public string OriginalDownloadedFileName { get; }
    }
}
