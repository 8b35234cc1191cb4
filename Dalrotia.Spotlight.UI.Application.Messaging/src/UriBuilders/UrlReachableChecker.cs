/*
 * Reports whether a url points to something that exists. File Uris are checked on disk, and any
 * other Uri by an HTTP HEAD request that must come back 200 OK. Any exception, such as a malformed
 * url, a network failure or an error status thrown by GetResponse, gives false.
 */
using System;
using System.IO;
using System.Net;
using Dalrotia.Spotlight.UI.Application.Messaging.Interfaces;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Application.Messaging.UriBuilders
{
    [ExportEx(typeof(IUrlReachableChecker))]
    public class UrlReachableChecker : IUrlReachableChecker
    {
        public bool IsReachable(string url)
        {
            try
            {
                var uri = new Uri(url);
                if (uri.IsFile)
                {
                    return File.Exists(uri.LocalPath);
                }

                var request = WebRequest.Create(url);
                request.Method = WebRequestMethods.Http.Head;
                using (var response = request.GetResponse() as HttpWebResponse)
                {
                    // A response that is not an HttpWebResponse makes the cast null, so the result
                    // is false.
                    return response?.StatusCode == HttpStatusCode.OK;
                }
            }
            catch
            {
                return false;
            }
        }
    }
}
