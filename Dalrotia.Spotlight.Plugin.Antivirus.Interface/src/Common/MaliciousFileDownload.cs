/*
 * Immutable value for a malicious file download: URL, detection name, content type and process
 * path, all set once by the constructor.
 */
namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common
{
    public readonly struct MaliciousFileDownload
    {
        /// <summary>
        /// Compared with InfoOnFileDetected, this drops the file size and the process id.
        /// </summary>
        public MaliciousFileDownload(string url,
                                   string detectionName,
                                   string contentType,
                                   string processPath)
        {
            Url = url;
            DetectionName = detectionName;
            ContentType = contentType;
            ProcessPath = processPath;
        }

        public string Url { get; }

        public string DetectionName { get; }

        public string ContentType { get; }

        public string ProcessPath { get; }
    }
}
