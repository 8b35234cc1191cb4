/*
 * Turns the callback-based ACP GET into a Task. The given path is requested from the "backend"
 * resource. A non-OK status faults the task. Otherwise the response body goes to the caller's
 * deserializer, and its Maybe becomes the task result.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Acp;
using Dalrotia.Spotlight.UI.Common.Url.Serialization;
using DryIoc;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Common.Url
{
    [ExportEx(typeof(IBackendUrlService))]
    internal sealed class BackendUrlService : IBackendUrlService
    {
        private readonly IAcpClient _acpClient;

        public BackendUrlService(IAcpClient acpClient)
        {
            _acpClient = acpClient;
        }

        public Task<Maybe<Uri>> GetUriAsync(string path, IUrlDeserializer deserializer)
        {
            // The completion source links the response callback to the returned task. The Try*
            // calls make any second completion a no-op.
            var tcs = new TaskCompletionSource<Maybe<Uri>>();

            _acpClient.Get(new Request("backend", path, null), response =>
            {
                // Every status other than 200 counts as failure, including other 2xx codes.
                if (response.HttpStatusCode != HttpStatusCode.OK)
                {
                    tcs.TrySetException(new Exception(
                        $"Failed to GET backend/{path}. Status Code: {response.HttpStatusCode}"));
                    return;
                }

                var serializedUrl = response.Body;
                // A deserializer exception here faults the task, so callers can fall back.
                Maybe<Uri> maybeUrl;
                try
                {
                    maybeUrl = deserializer.Deserialize(serializedUrl);
                }
                catch (Exception ex)
                {
                    tcs.TrySetException(ex);
                    return;
                }
                tcs.TrySetResult(maybeUrl);
            });

            // The task is returned before the response arrives. If the client never runs the
            // callback, the task stays pending.
            return tcs.Task;
        }
    }
}
