/*
 * Streams an HTTP download into a uniquely named temporary file in the destination folder, then
 * renames it to the server's file name when one can be found. The response is read as soon as the
 * headers arrive and copied in 10 MiB chunks. The stream's own copy does this, except when both a
 * progress callback and Content-Length are present; then CopyStreamAsync does it and reports the
 * bytes written so far, which are turned into a percentage. A non-success status or missing
 * content throws WebException before any body bytes are written.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils.Logging;

using DryIocAttributes;

using Serilog;

namespace Dalrotia.Spotlight.Common.Utils.Networking.Web
{
    [ExportEx(typeof(IFileDownloader))]
    public class FileDownloader : IFileDownloader
    {
        /// <summary>
        /// 10 × 1024 × 1024 = 10,485,760 bytes, used by both copy paths.
        /// </summary>
        private const int BufferSize = 10 * 1024 * 1024;
        private readonly IFileSystemBackend _fileSystemBackend;
        private readonly ILogger _logger = LoggerFactory.GetLogger<FileDownloader>(Component.Default);

        public FileDownloader(IFileSystemBackend fileSystemBackend)
        {
            _fileSystemBackend = fileSystemBackend;
        }

        public async Task<string> DownloadFileAsync(
            Uri source,
            string destinationFolderPath,
            CancellationToken cancellationToken,
            Action<int> progressHandler = null)
        {
            cancellationToken.ThrowIfCancellationRequested();
            // A fresh GUID name keeps concurrent downloads into the same folder from colliding
            // before the final name is known.
            var tempPath = Path.Combine(destinationFolderPath, Guid.NewGuid() + ".tmp");

            _logger.Information(
                "Downloading from {Source} to {DestinationFolderPath}",
                source,
                destinationFolderPath);

            string finalFileName;

            // These usings close the file and the response before the code below runs, so the file
            // is already closed when it is moved or its path returned.
            using (FileStream file = _fileSystemBackend.OpenWrite(tempPath,
                Interface.Backends.FileOptions.ResetReadOnly))
            using (var client = new HttpClient())
            using (var response = await client
                .GetAsync(source, HttpCompletionOption.ResponseHeadersRead, cancellationToken))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new WebException($"Failed to download file. The response code is {response.StatusCode}");
                }

                if (response.Content == null)
                {
                    throw new WebException("Failed to download file. The content is null");
                }

                var contentLength = response.Content.Headers.ContentLength;

                finalFileName = response.GetOriginalFileName();

                using (var download = await response.Content.ReadAsStreamAsync())
                {
                    // The percentage is an integer computed from cumulative bytes: 5,242,880 read
                    // of 20,971,520 gives 5,242,880*100/20,971,520 = 25. Without Content-Length
                    // there is no total, so no progress is reported.
                    if (progressHandler == null || !contentLength.HasValue)
                    {
                        await download.CopyToAsync(file, BufferSize, cancellationToken);
                    }
                    else
                    {
                        await CopyStreamAsync(download, file, BufferSize, cancellationToken,
                            bytesRead => progressHandler((int)(bytesRead * 100 / contentLength.Value)));
                    }
                }
            }

            // If neither Content-Disposition nor the URL path yields a name, the download stays
            // under its .tmp name and that path is returned.
            if (string.IsNullOrEmpty(finalFileName))
            {
                _logger.Information("Download successful. File saved to {TempPath}", tempPath);

                return tempPath;
            }

            var finalPath = Path.Combine(destinationFolderPath, finalFileName);
            _fileSystemBackend.MoveFile(tempPath, finalPath, true);

            _logger.Information("Download successful. File saved to {FinalFilePath}", finalPath);
            return finalPath;
        }

        private static async Task CopyStreamAsync(
            Stream source,
            Stream destination,
            int bufferSize,
            CancellationToken cancellationToken,
            Action<long> progressHandler = null)
        {
            var buffer = new byte[bufferSize];
            long totalBytesRead = 0;

            int bytesRead;

            // A zero-byte read marks the end of the stream. The callback gets the running total
            // after each chunk is written, not the chunk size.
            while ((bytesRead = await source.ReadAsync(buffer, 0, buffer.Length, cancellationToken)
                .ConfigureAwait(false)) != 0)
            {
                await destination.WriteAsync(buffer, 0, bytesRead, cancellationToken)
                    .ConfigureAwait(false);

                totalBytesRead += bytesRead;
                progressHandler?.Invoke(totalBytesRead);
            }
        }
    }
}
