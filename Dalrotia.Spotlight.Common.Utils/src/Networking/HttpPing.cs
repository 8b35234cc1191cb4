/*
 * Checks internet reachability by fetching a fixed NCSI text file through an unsecure requestor
 * and comparing the body with the expected text. Concurrent PingAsync calls share one in-flight
 * request. The first caller inside the lock starts PingInternalAsync and stores its task, and
 * later callers await that same task. The slot is cleared when the task finishes, so the next call
 * sends a new request.
 */
using System.Threading;
using System.Threading.Tasks;

using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Networking.Web;

using DryIocAttributes;

using Serilog;

namespace Dalrotia.Spotlight.Common.Utils.Networking
{
    [ExportEx(typeof(IHttpPing))]
    public class HttpPing : IHttpPing
    {
        private const string NcsiExpectedResponse = "Microsoft NCSI";

        private readonly IHttpRequestorFactory _httpRequestorFactory;
        private readonly System.Uri _ncsiWebRequestUri = new System.Uri("http://www.msftncsi.com/ncsi.txt");
        private readonly ILogger _logger = LoggerFactory.GetLogger<HttpPing>(Component.Default);
        private readonly object _locker = new object();

        public HttpPing(IHttpRequestorFactory httpRequestorFactory)
        {
            _httpRequestorFactory = httpRequestorFactory;
        }

        private Task<bool> _pingTask;

        public async Task<bool> PingAsync()
        {
            Task<bool> pingTask;

            lock (_locker)
            {
                if (_pingTask == null)
                {
                    pingTask = PingInternalAsync();
                    _pingTask = pingTask;
                }
                else
                {
                    pingTask = _pingTask;
                }
            }

            try
            {
                return await pingTask;
            }
            finally
            {
                // Runs on failure too, so an exception reaches every sharer and the slot is still
                // freed. The slot is cleared only if it still holds this caller's task. Each
                // sharer runs this line: the first one clears the slot, and the rest find null or
                // a newer task and change nothing.
                Interlocked.CompareExchange(ref _pingTask, null, pingTask);
            }
        }

        private async Task<bool> PingInternalAsync()
        {
            var response = await _httpRequestorFactory.CreateUnsecure()
                .GetResponseAsync(_ncsiWebRequestUri);

            if (response == NcsiExpectedResponse)
            {
                return true;
            }

            _logger.Debug("Bad NCSI response. Internet connection is unavailable.");
            return false;
        }
    }
}
