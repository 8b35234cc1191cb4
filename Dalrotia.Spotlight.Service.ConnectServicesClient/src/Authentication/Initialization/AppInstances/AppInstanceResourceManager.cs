/*
 * Registers this program's app instances with the backend through two API services, one listing
 * apps and one managing app instances. CreateAsync fetches the apps for a prototype, links the new
 * instance to the app with a Free license and posts it. UpdateOrCreateAsync first looks the
 * instance up by device id, writes only when something differs, and creates the instance when none
 * exists yet. A failed write becomes a JsonApiException, except a create error whose code matches
 * InstanceAlreadyExistsErrorCode, which is only logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dalrotia.Acp.Messages.JsonApi;
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Acp.Resources.ConnectServices;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Bundle;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.ConnectServicesClient.JsonApi;
using Dalrotia.Spotlight.Service.ConnectServicesClient.JsonApi.Extensions;
using Dalrotia.Spotlight.Service.ConnectServicesClient.JsonApi.Secure;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Resources;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Rest;
using Dalrotia.Spotlight.Service.Core.AppInstances;
using Serilog;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Initialization.AppInstances
{
    internal class AppInstanceResourceManager : IAppInstanceResourceManager
    {
        private const string ActiveState = "active";
        /// <summary>
        /// Error code compared against the first JSON:API error of a failed create; a match is
        /// logged as a warning instead of thrown.
        /// </summary>
        private const string InstanceAlreadyExistsErrorCode = "1203";

        private readonly ISecureApiService<App> _appApiService;
        private readonly ISecureApiService<AppInstance> _appInstanceApiService;
        private readonly IBundleIdProvider _bundleIdProvider;
        private readonly IDownloadSource _downloadSource;

        private readonly ILogger _logger = LoggerFactory.GetLogger<AppInstanceResourceManager>();

        public AppInstanceResourceManager(
            ISecureApiService<App> appApiService,
            ISecureApiService<AppInstance> appInstanceApiService,
            IBundleIdProvider bundleIdProvider,
            IDownloadSource downloadSource)
        {
            _appApiService = appApiService;
            _appInstanceApiService = appInstanceApiService;
            _bundleIdProvider = bundleIdProvider;
            _downloadSource = downloadSource;
        }

        public async Task CreateAsync(AppInfo appInfo)
        {
            var apps = await _appApiService.GetAllAppsAsync(appInfo.Prototype);

            var resource = CreateAppInstanceResource(appInfo);

            // GetApp throws InvalidOperationException here when no app in the list has a Free
            // license, so in that case no create request is sent.
            resource.AddRelationship("app", new Relationship
            {
                Id = GetApp(LicenseType.Free, apps).Id
            });

            var createResult = await _appInstanceApiService.CreateAsync(resource);

            createResult.MatchError(
                error =>
                {
                    // Only the first entry in the error list is inspected; if the error is not a
                    // JsonApiError or carries no entries, the second branch throws.
                    GetErrorInfo(error).Match(
                        info =>
                        {
                            if (info.Code == InstanceAlreadyExistsErrorCode)
                            {
                                _logger.Warning("{Message}", info.Detail);
                            }
                            else
                            {
                                throw new JsonApiException("Failed to create app instance", error);
                            }
                        },
                        () => throw new JsonApiException("Failed to create app instance", error));
                });
        }

        public async Task UpdateOrCreateAsync(string deviceId, AppInfo appInfo)
        {
            var result = await _appInstanceApiService.GetAppInstanceAsync(deviceId, appInfo.Prototype);

            // Example: a stored instance with version 1.2 and state active, checked against
            // appInfo version 1.3, is updated to 1.3 and active. The same version with an active
            // state sends no request.
            await result.Match(
                resource => appInfo.Version != resource.Attributes.AppVersion || resource.Attributes.State != ActiveState
                    ? UpdateAsync(resource.Id, appInfo, ActiveState)
                    : Task.CompletedTask,
                () => CreateAsync(appInfo));
        }

        private Maybe<Error> GetErrorInfo(RestError error)
        {
            // Null-conditional access turns a non-JSON:API error or a missing error list into an
            // empty result rather than a NullReferenceException.
            return (error as JsonApiError)?.Errors?.FirstOrDefault();
        }

        private async Task UpdateAsync(string resourceId, AppInfo appInfo, string state)
        {
            var result = await _appInstanceApiService.UpdateAsync(resourceId, new AppInstance
            {
                AppVersion = appInfo.Version,
                State = state
            });

            result.ThrowOnError(
                err => new JsonApiException($"Failed to update app instance \"{appInfo.Prototype}\"", err));
        }

        private static Resource<App> GetApp(LicenseType licenseType, IReadOnlyCollection<Resource<App>> apps)
        {
            // Lookup order: the first app with the requested license; if there is none and the
            // request was not Free, the first Free app; if there is still none, throw. With apps
            // [Premium] and a Free request, the result is an exception.
            var res = apps.FirstOrNone(app => app.Attributes.LicenseType == licenseType);
            res = res.Match(
                some => some,
                () => licenseType == LicenseType.Free
                    ? Maybe.None
                    : apps.FirstOrNone(app => app.Attributes.LicenseType == LicenseType.Free)
            );

            return res.ValueOrThrow(() => new InvalidOperationException("Unable to get app with correct license"));
        }

        private Resource<AppInstance> CreateAppInstanceResource(AppInfo appInfo)
        {
            // The bundle id falls back to an empty string when the provider has none, so the
            // attribute is always set.
            return new AppInstance
            {
                State = ActiveState,
                DownloadSource = _downloadSource.Value,
                AppVersion = appInfo.Version,
                BundleId = _bundleIdProvider.GetBundleId().ValueOr(string.Empty)
            }.ToAcpResource();
        }
    }
}
