using System;
using System.Threading;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.Common.Utils.Networking.Web
{
    /// <summary>
    /// Contract for a file downloader. This interface should be agnostic of resource and destination type.
    /// </summary>
    public interface IFileDownloader
    {
        /// <summary>
        /// Asynchronously downloads a file and saves it at the specified destination folder path. The returned task result
        /// represents the downloaded file complete path.
        /// 
        /// A progress handler can be specified to receive download progress updates as a percentage.
        /// 
        /// A cancellation token can be used to cancel the download operation.
        /// </summary>
        /// <param name="source">source url from where the file should get downloaded</param>
        /// <param name="destinationFolderPath">destination folder path where the downloaded file will be saved</param>
        /// <param name="cancellationToken">token that can be used to cancel the download action</param>
        /// <param name="progressHandler">callback used to receive download progress updates</param>
        Task<string> DownloadFileAsync(Uri source, string destinationFolderPath, CancellationToken cancellationToken, Action<int> progressHandler = null);
    }
}
