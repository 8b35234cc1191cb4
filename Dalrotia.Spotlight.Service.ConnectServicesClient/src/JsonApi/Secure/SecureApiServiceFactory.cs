/*
 * Builds SecureApiService instances for a resource type, looking up the API route in a fixed
 * type-to-path table. CreateDefault uses the shared secure rest client, which is resolved lazily
 * on first use. CreateForFixedToken wraps the plain rest client with a given OAuth token. Asking
 * for a type that is missing from the table throws ArgumentException.
 */
using System;
using System.Collections.Generic;
using Dalrotia.Acp.Resources.Common;
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Acp.Resources.ConnectServices;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Data;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Configuration;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Rest;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.JsonApi.Secure
{
    [ExportEx(typeof(ISecureApiServiceFactory))]
    internal class SecureApiServiceFactory : ISecureApiServiceFactory
    {
        private readonly IRestClient _restClient;
        /// <summary>
        /// Lazy defers resolving the secure client until CreateDefault first reads Value.
        /// </summary>
        private readonly Lazy<ISecureRestClient> _secureRestClient;
        private readonly IBackendConfiguration _configuration;

        /// <summary>
        /// User and ProfileInfoData both map to the same users route. Any new resource type needs
        /// an entry here before either factory method can serve it.
        /// </summary>
        private Dictionary<Type, string> Paths { get; } = new Dictionary<Type, string>
        {
            [typeof(DeviceLicense)] = "/v2/device-licenses",
            [typeof(Device)] = "/v2/devices",
            [typeof(User)] = "/v2/users",
            [typeof(ProfileInfoData)] = "/v2/users",
            [typeof(App)] = "/v2/apps",
            [typeof(AppInstance)] = "/v2/app-instances",
            [typeof(License)] = "/v2/licenses",
            [typeof(PaymentUrl)] = "/v2/payment-urls",
            [typeof(DashboardUrl)] = "/v2/dashboard-urls",
            [typeof(AppEvent)] = "/v2/app-events",
            [typeof(Experiment)] = "/v2/ab-assignments"
        };

        public SecureApiServiceFactory(
            IRestClient restClient,
            Lazy<ISecureRestClient> secureRestClient,
            IBackendConfiguration configuration)
        {
            _restClient = restClient;
            _secureRestClient = secureRestClient;
            _configuration = configuration;
        }

        [ExportEx]
        public ISecureApiService<T> CreateDefault<T>()
            where T : class
        {
            return new SecureApiService<T>(_secureRestClient.Value, _configuration, GetPath<T>());
        }

        public ISecureApiService<T> CreateForFixedToken<T>(OAuthToken token)
            where T : class
        {
            // A new FixedTokenRestClient is created on each call, so each returned service holds
            // its own token.
            return new SecureApiService<T>(new FixedTokenRestClient(_restClient, token), _configuration, GetPath<T>());
        }

        private string GetPath<T>()
        {
            Maybe<string> path = Paths.GetValueOrNone(typeof(T));
            // For example, CreateDefault<string>() throws here because string has no entry in
            // Paths.
            return path.ValueOrThrow(() => new ArgumentException(
                $"No API route is registered for type {typeof(T).FullName}"));
        }
    }
}
