/*
 * Sends a telemetry event as JSON to an endpoint chosen by the event type that all its records
 * share, using the injected HTTP wrapper. Every failure is logged and swallowed, including an
 * event that mixes record types, so callers never see an exception from SendAsync.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Service.Core.Telemetry.Burger.Dto;
using DryIocAttributes;
using Serilog;
using LoggerFactory = Dalrotia.Spotlight.Common.Utils.Logging.LoggerFactory;

namespace Dalrotia.Spotlight.Service.Core.Telemetry.Burger
{
    [ExportEx(typeof(IBurgerClient))]
    internal class BurgerClient : IBurgerClient
    {
        private readonly IHttpClient _httpClient;
        private readonly IConfiguration _configuration;
        private readonly ILogger _logger = LoggerFactory.GetLogger<BurgerClient>();


        public BurgerClient(IHttpClient httpClient, IConfiguration configuration)
        {
            _httpClient = httpClient;
            _configuration = configuration;
        }

        public async Task SendAsync(BurgerEvent burgerEvent, CancellationToken cancellation)
        {
            // Endpoint selection sits inside the try, so its ArgumentException ends up in the
            // warning branch. The same goes for the exception First throws when the record array
            // is empty.
            try
            {
                var endpoint = GetEndpoint(burgerEvent);
                await _httpClient.PostAsync(endpoint, burgerEvent, cancellation);
            }
            catch (TaskCanceledException)
            {
                // Cancelling through the token surfaces as TaskCanceledException, and that is
                // logged at debug level only.
                _logger.Debug("Sending event was canceled");
            }
            catch (Exception e)
            {
                _logger.Warning(e, "Sending event failed");
            }
        }

        private Uri GetEndpoint(BurgerEvent burgerEvent)
        {
            var eventTypes = burgerEvent.Records.Select(r => r.Event.Type).Distinct().ToArray();
            if (eventTypes.Length > 1)
            {
                throw new ArgumentException("All records must have the same event type");
            }

            return _configuration.BaseEndpoint.Create(eventTypes.First());
        }
    }
}
