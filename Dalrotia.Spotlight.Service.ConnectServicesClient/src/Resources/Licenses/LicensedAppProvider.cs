/*
 * Builds the list of licensed apps for this device. GetAllAsync fetches app instances from the
 * backend, filtered by the backend device id when one is known. It then passes each instance to
 * the factory concurrently and keeps only the results that carry a value. A failed backend call
 * ends in a JsonApiException, not an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dalrotia.Acp.Messages.JsonApi;
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Acp.Resources.ConnectServices;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Connect;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication;
using Dalrotia.Spotlight.Service.ConnectServicesClient.JsonApi;
using Dalrotia.Spotlight.Service.ConnectServicesClient.JsonApi.Secure;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Rest;
using DryIocAttributes;
using Maybe = Dalrotia.Functional.Maybe;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Resources.Licenses
{
    [ExportEx(typeof(ILicensedAppProvider))]
    internal class LicensedAppProvider : ILicensedAppProvider
    {
        private readonly ISecureApiService<AppInstance> _appInstancesService;
        private readonly IBackendDeviceIdProvider _backendDeviceIdProvider;
        private readonly ILicensedAppFactory _licensedAppFactory;
        private readonly Serilog.ILogger _logger = LoggerFactory.GetLogger<LicensedAppProvider>();

        public LicensedAppProvider(ISecureApiService<AppInstance> appInstancesService,
                                   IBackendDeviceIdProvider backendDeviceIdProvider,
                                   ILicensedAppFactory licensedAppFactory)
        {
            _appInstancesService = appInstancesService;
            _backendDeviceIdProvider = backendDeviceIdProvider;
            _licensedAppFactory = licensedAppFactory;
        }

        public async Task<List<LicensedApp>> GetAllAsync()
        {
            var appInstances = await GetAppInstancesAsync();

            // Task.WhenAll runs one CreateAsync per instance at the same time and keeps the input
            // order. GetItemsWithValue then drops instances for which the factory produced no
            // value, so the list can be shorter than the number of instances.
            return (await Task.WhenAll(appInstances.Select(_licensedAppFactory.CreateAsync))).GetItemsWithValue()
                 .ToList();
        }

        private async Task<List<Resource<AppInstance>>> GetAppInstancesAsync()
        {
            // When no device id is known, the filter becomes an empty string and the request asks
            // for all app instances without a filter.
            var deviceFilter = (await _backendDeviceIdProvider.GetDeviceIdAsync())
                 .Select(deviceId => "?filter[device]=" + deviceId)
                 .ValueOrEmptyString();

            _logger.Information("Requesting app instances using filter '{DeviceFilter}'", deviceFilter);

            var result = await _appInstancesService.GetAllAsync(deviceFilter);

            // An error result is thrown as a JsonApiException. A null payload or null Data gives
            // an empty list instead.
            return result.ValueOrThrow(error => new JsonApiException("Error getting appInstances", error))?
                     .Data ?? new List<Resource<AppInstance>>();
        }
    }
}
