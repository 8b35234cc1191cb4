using System.IO;

namespace Dalrotia.Spotlight.UI.Common.Web
{
    /// <summary>
    /// The answer to an intercepted resource request: status line and content stream.
    /// </summary>
    public class WebResourceResponse
    {
        public static readonly WebResourceResponse NotFound = new WebResourceResponse(null, 404, "Not Found");

        public static readonly WebResourceResponse InternalError = new WebResourceResponse(null, 500, "Internal Server Error");

        public WebResourceResponse(Stream content, int statusCode, string reasonPhrase)
        {
            Content = content;
            StatusCode = statusCode;
            ReasonPhrase = reasonPhrase;
        }

        public Stream Content { get; }

        public int StatusCode { get; }

        public string ReasonPhrase { get; }

        public static WebResourceResponse CreateOkResponse(Stream content)
        {
            return new WebResourceResponse(content, 200, "OK");
        }

        public static WebResourceResponse CreateOkResponse(byte[] content)
        {
            return CreateOkResponse(new MemoryStream(content));
        }
    }
}
