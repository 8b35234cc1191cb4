/*
 * Builds a LicensedApp from an app-instance resource by following its JSON:API relationships
 * through secure API services. The instance's first "license" relationship picks the license. A
 * "device-licenses" relationship is fetched from the device-license service, and any other type
 * from the license service. The app id comes from the instance's "app" relationship for APP
 * licenses, or else from the license's own "app" relationship. That app is then fetched and paired
 * with the license. A missing relationship or empty id yields None. A not-found response is logged
 * and turned into null. Any other API error throws a JsonApiException.
 */
using Dalrotia.Acp.Messages.JsonApi;
using Dalrotia.Acp.Resources.Common;
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Acp.Resources.ConnectServices;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.ConnectServicesClient.JsonApi;
using Dalrotia.Spotlight.Service.ConnectServicesClient.JsonApi.Secure;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Rest;
using Dalrotia.Spotlight.Service.Licensing;
using DryIocAttributes;
using Serilog;
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Resources.Licenses
{
    [ExportEx(typeof(ILicensedAppFactory), IfAlreadyExported.AppendNotKeyed)]
    internal class LicensedAppFactory : ILicensedAppFactory
    {
        private readonly ISecureApiService<App> _appService;
        private readonly ISecureApiService<License> _licenseService;
        private readonly ISecureApiService<DeviceLicense> _deviceLicenseService;
        private readonly ILogger _logger;

        /// <summary>
        /// The container uses this constructor; it supplies a logger for the service component. The
        /// second constructor lets a logger be passed in directly.
        /// </summary>
        [ImportingConstructor]
        public LicensedAppFactory(
            ISecureApiService<License> licenseService,
            ISecureApiService<DeviceLicense> deviceLicenseService,
            ISecureApiService<App> appService)
            : this(
                licenseService,
                deviceLicenseService,
                appService,
                LoggerFactory.GetLogger<LicensedAppFactory>(Component.Service))
        { }

        public LicensedAppFactory(
            ISecureApiService<License> licenseService,
            ISecureApiService<DeviceLicense> deviceLicenseService,
            ISecureApiService<App> appService,
            ILogger logger)
        {
            _appService = appService;
            _licenseService = licenseService;
            _deviceLicenseService = deviceLicenseService;
            _logger = logger;
        }

        public async Task<Maybe<LicensedApp>> CreateAsync(Resource<AppInstance> appInstance)
        {
            var maybeLicense = await GetLicenseFromAppInstanceAsync(appInstance);

            // The log line names either the license id and type or "no license", together with the
            // instance id and service.
            _logger.Information("Got {LicenseInfo} from appInstance ID: '{AppInstanceId}', Service:'{AppInstanceService}'",
                maybeLicense.Match(license => $"license Id: '{license.LicenseId}', Type: '{license.Type}'", () => "no license"),
                appInstance.Id,
                appInstance.Attributes.Service);

            // The app is fetched only when a license exists, and the app result is paired with
            // that license. Without a license, an already completed None task is returned and no
            // app call is made.
            return await maybeLicense.Match(async license => (await GetAppAsync(appInstance, license)).Select(app => new LicensedApp(app, license)),
                                            () => Task.FromResult(Maybe<LicensedApp>.None));
        }

        private async Task<Maybe<App>> GetAppAsync(Resource<AppInstance> appInstance, LicenseBase license)
        {
            // For APP licenses the app id is taken from the app instance. For other types it is
            // the AppId that ConvertLicense read from the license's own "app" relationship.
            var appId = license.Type == LicenseType.APP
                ? GetAppRelationship(appInstance)
                : license.AppId;

            // A null or empty id returns None without calling the app service.
            if (string.IsNullOrEmpty(appId))
            {
                return Maybe<App>.None;
            }

            var result = await _appService.GetAsync(appId);
            return result.Match(
                    resource =>
                    {
                        // The id lives on the resource, not in its attributes, so it is copied
                        // into the deserialized attributes object before that object is returned.
                        var app = resource.Data.Attributes;
                        app.Id = resource.Data.Id;
                        return app;
                    },
                    error => HandleError<App>(appId, error));
        }

        private async Task<Maybe<LicenseBase>> GetLicenseFromAppInstanceAsync(Resource<AppInstance> appInstance)
        {
            // Only the first entry of the "license" relationship is used. A missing relationship,
            // missing data or an empty list all lead to None.
            var maybeLicenseRelationship = appInstance.GetRelationships("license")?.Data?.FirstOrDefault();
            if (maybeLicenseRelationship == null)
            {
                _logger.Information("No license relationship found for app-instance '{AppInstanceId}'", appInstance.Id);
                return Maybe<LicenseBase>.None;
            }

            // string.Equals here is an ordinal, case-sensitive comparison. Any type other than
            // exactly "device-licenses" goes to the general license service.
            return maybeLicenseRelationship.Type.Equals("device-licenses")
                ? await GetBaseLicenseAsync(_deviceLicenseService, maybeLicenseRelationship.Id)
                : await GetBaseLicenseAsync(_licenseService, maybeLicenseRelationship.Id);
        }

        private async Task<LicenseBase> GetBaseLicenseAsync<T>(ISecureApiService<T> licenseService, string licenseId) where T : LicenseBase
        {
            // In the not-found case this returns the null from HandleError, which is what flows
            // into the Maybe result of the caller.
            var result = await licenseService.GetAsync(licenseId);
            return result.Match(
                ConvertLicense,
                error => HandleError<LicenseBase>(licenseId, error));
        }

        /// <summary>
        /// Fills LicenseId from the resource id and AppId from the first "app" relationship. AppId
        /// stays null when there is no such relationship.
        /// </summary>
        private static LicenseBase ConvertLicense<T>(SingleResourceDocument<T> licenseResource) where T : LicenseBase
        {
            var license = licenseResource.Data.Attributes;
            license.LicenseId = licenseResource.Data.Id;
            license.AppId = GetAppRelationship(licenseResource.Data);
            return license;
        }

        private static string GetAppRelationship<T>(Resource<T> resource)
        {
            // The null-conditional chain gives null when the relationship, its data or its first
            // entry is missing.
            return resource.GetRelationships("app")?.Data?.FirstOrDefault()?.Id;
        }

        /// <summary>
        /// Any status other than 404 throws, and the exception propagates out of CreateAsync. A 404
        /// is logged and returns null. The license id "0-0", which the message calls the free
        /// license, is logged only as a warning; every other not-found lookup is logged as an
        /// error.
        /// </summary>
        private T HandleError<T>(string id, RestError error) where T : class
        {
            if (error.StatusCode != HttpStatusCode.NotFound)
            {
                throw new JsonApiException($"Not possible to get {typeof(T).Name} with id {id}: {error}");
            }

            var resource = typeof(T);
            if (resource == typeof(LicenseBase) && id == "0-0")
            {
                _logger.Warning("Unable to fetch free license ({Id}). {Error}", id, error);
            }
            else
            {
                _logger.Error("{Resource} with id {Id} was not found. {Error}", resource, id, error);
            }

            return null;
        }
    }
}
