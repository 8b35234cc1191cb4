/*
 * Takes a download's file name from Content-Disposition, else from the request URL path, trimming
 * quotes and keeping the last segment: "/files/setup.exe" gives "setup.exe", and "/" gives an
 * empty name.
 */
using System.Linq;
using System.Net.Http;

namespace Dalrotia.Spotlight.Common.Utils.Networking.Web
{
    public static class HttpResponseMessageExtensions
    {
        public static string GetOriginalFileName(this HttpResponseMessage response)
        {
            var fileName = response.Content?.Headers?.ContentDisposition?.FileName
                           ?? response.RequestMessage?.RequestUri?.LocalPath
                           ?? string.Empty;

            return fileName.Trim('"').Split('/', '\\').Last();
        }
    }
}
