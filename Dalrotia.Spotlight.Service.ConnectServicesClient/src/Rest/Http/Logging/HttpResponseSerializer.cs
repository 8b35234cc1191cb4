/*
 * Formats a response status and masked body as one log line.
 */
using System.Threading.Tasks;
using Dalrotia.Common.Guards;
using Dalrotia.Spotlight.Common.Utils.Logging.Sensitive;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Rest.Http.Logging
{
    [ExportEx(typeof(IHttpResponseSerializer), IfAlreadyExported.AppendNotKeyed)]
    internal class HttpResponseSerializer : IHttpResponseSerializer
    {
        private readonly ISensitiveDataMaskHelper _maskHelper;

        public HttpResponseSerializer(ISensitiveDataMaskHelper maskHelper)
        {
            _maskHelper = maskHelper;
        }

        public async Task<string> SerializeAsync(IHttpResponseMessage response)
        {
            Guard.NotNull(response, nameof(response));

            // For example, a 404 is rendered as "NotFound (404)".
            string message = $"{response.StatusCode} ({(int)response.StatusCode})";

            // This reads the response body so the log line can include it.
            var content = await response.GetContentAsStringAsync();
            if (!string.IsNullOrEmpty(content))
                message += $" {_maskHelper.MaskJsonPayload(content)}";

            return message;
        }
    }
}
