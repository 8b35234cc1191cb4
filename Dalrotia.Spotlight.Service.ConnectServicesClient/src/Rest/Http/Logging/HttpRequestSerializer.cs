/*
 * Formats a request as one log line, with sensitive data masked.
 */
using System.Threading.Tasks;
using Dalrotia.Common.Guards;
using Dalrotia.Spotlight.Common.Utils.Logging.Sensitive;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Rest.Http.Logging
{
    [ExportEx(typeof(IHttpRequestSerializer), IfAlreadyExported.AppendNotKeyed)]
    internal class HttpRequestSerializer : IHttpRequestSerializer
    {
        private readonly ISensitiveDataMaskHelper _maskHelper;

        public HttpRequestSerializer(ISensitiveDataMaskHelper maskHelper)
        {
            _maskHelper = maskHelper;
        }

        public async Task<string> SerializeAsync(IHttpRequestMessage request)
        {
            Guard.NotNull(request, nameof(request));

            string message = $"{request.Method} {request.RequestUri}";

            var payload = await request.GetPayloadAsStringAsync();
            // The body is appended only when it is non-empty, and it is always passed through the
            // JSON masker.
            if (!string.IsNullOrEmpty(payload))
                message += $" {_maskHelper.MaskJsonPayload(payload)}";

            var authHeader = request.Authorization;
            if (authHeader != null)
                message += $" (Authorization: {authHeader.Scheme} {_maskHelper.MaskAuthorizationHeader(authHeader.Parameter)})";

            return message;
        }
    }
}
