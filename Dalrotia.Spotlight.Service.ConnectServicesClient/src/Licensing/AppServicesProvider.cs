/*
 * Collects the service ids that an app grants. It fetches the app through the secure API service
 * and, when the app is not a standard app, follows its "apps" relationships. The public method
 * starts the recursion at level 0. Child fetches run concurrently, and their results are flattened
 * in relationship order. A fetch that fails or returns no attributes yields an empty array rather
 * than an error.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Licensing
{
    using Dalrotia.Acp.Messages.JsonApi;
    using Dalrotia.Acp.Resources.ConnectServices;
    using Dalrotia.Spotlight.Common.Interface;
    using Dalrotia.Spotlight.Common.Utils;
    using Dalrotia.Spotlight.Common.Utils.Logging;
    using Dalrotia.Spotlight.Service.ConnectServicesClient.JsonApi.Secure;
    using Dalrotia.Spotlight.Service.Licensing;
    using DryIocAttributes;
    using Serilog;

    [ExportEx(typeof(IAppServicesProvider))]
    internal class AppServicesProvider : IAppServicesProvider
    {
        private readonly ISecureApiService<App> _appApiService;
        private readonly ILogger _logger = LoggerFactory.GetLogger<AppServicesProvider>();

        public AppServicesProvider(ISecureApiService<App> appApiService)
        {
            _appApiService = appApiService;
        }

        public Task<string[]> GetServiceIdsAsync(string appId)
        {
            return GetServiceIdsAsync(appId, 0);
        }

        private async Task<string[]> GetServiceIdsAsync(string appId, int nestedLevel)
        {
            var app = await GetAsync(appId);
            if (app == null)
            {
                return Array.Empty<string>();
            }

            // A standard app contributes only its own service, or nothing when that field is
            // blank.
            if (app.Attributes.Type == AppType.StandardApp)
            {
                return string.IsNullOrWhiteSpace(app.Attributes.Service) ? Array.Empty<string>() : new[] { app.Attributes.Service };
            }

            var relationships = app.GetRelationships("apps")?.Data;
            // Recursion is capped: a non-standard app reached at level 2 returns empty, so at most
            // three levels are fetched (top app, children, grandchildren). Standard apps at level
            // 2 still report their service.
            if (relationships == null || nestedLevel > 1)
            {
                return Array.Empty<string>();
            }

            return (await Task.WhenAll(relationships.Select(relationship => GetServiceIdsAsync(relationship.Id, nestedLevel + 1)))).SelectMany(x => x).ToArray();
        }

        private async Task<Resource<App>> GetAsync(string id)
        {
            // Match turns both failure paths into null, and the trailing ?.Data passes that null
            // on, so the caller only has to check for null.
            return (await _appApiService.GetAsync(id)).Match(
                app =>
                {
                    if (app?.Data?.Attributes != null)
                    {
                        return app;
                    }

                    _logger.Error("Failed to get service Ids for {AppId}: app was not found.", id);
                    return null;
                },
                err =>
                {
                    _logger.Error("Failed to get service Ids for {AppId}: app was not found. Error: {Error}", id, err);
                    return null;
                })?.Data;
        }
    }
}
