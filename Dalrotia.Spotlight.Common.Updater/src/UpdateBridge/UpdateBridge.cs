/*
 * Queries every configured update bridge endpoint and yields one UpdateInfo for each endpoint that
 * reports a usable update. A disabled configuration is skipped. Otherwise its request command is
 * posted as JSON and the response is converted by the factory; endpoints without a usable answer
 * are dropped. GetUpdateInfos is an iterator, so no request is made until the result is
 * enumerated, and enumerating again repeats every request.
 */
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Updater.Network;
using Dalrotia.Spotlight.Common.Utils.Logging;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Common.Updater.UpdateBridge
{
    [ExportEx(typeof(IUpdateBridge))]
    internal sealed class UpdateBridge : IUpdateBridge
    {
        private readonly IHttpClient _httpClient;

        private readonly IUpdateInfoFactory _updateInfoFactory;

        private readonly IEnumerable<IUpdateBridgeConfiguration> _configurations;

        private readonly ILogger _logger = LoggerFactory.GetLogger<UpdateBridge>();

        public UpdateBridge(IHttpClient httpClient, IUpdateInfoFactory updateInfoFactory, IEnumerable<IUpdateBridgeConfiguration> configurations)
        {
            _updateInfoFactory = updateInfoFactory;
            _httpClient = httpClient;
            _configurations = configurations;
        }

        public IEnumerable<UpdateInfo> GetUpdateInfos()
        {
            _logger.Verbose("Checking for updates ...");

            // Lazy: each configuration's request runs only when the foreach pulls the next item.
            var query = _configurations.Select(FetchUpdateInfo).GetItemsWithValue();

            foreach (var updateInfo in query)
            {
                _logger.Verbose("Update available for {ComponentId}: {DownloadUrl}", updateInfo.ComponentId, updateInfo.DownloadUrl);
                yield return updateInfo;
            }
        }

        private Maybe<UpdateInfo> FetchUpdateInfo(IUpdateBridgeConfiguration config)
        {
            if (!config.IsEnabled)
            {
                _logger.Verbose("Update disabled @ {UpdateBridgeUrl}", config.UpdateBridgeUrl);
                return Maybe.None;
            }

            var request = config.CreateRequestCommand();
            // The posted response goes to the factory. The factory returns None for a null
            // response, a null result or any error field.
            var response = _httpClient.PostAsJson<UpdateBridgeCommand, UpdateBridgeResponse>(config.UpdateBridgeUrl, request);
            var maybeInfo = _updateInfoFactory.Create(response);

            if (!maybeInfo.HasValue())
            {
                // The product ID in the log comes from the request parameters, not from the
                // response.
                _logger.Verbose("No update available for {ProductId} @ {UpdateBridgeUrl}", request.CommandParams.ProductId, config.UpdateBridgeUrl);
            }

            return maybeInfo;
        }
    }
}
