/*
 * Builds AppInstanceResourceManager instances with one of two kinds of API service. CreateDefault
 * hands over the container-supplied services, while CreateForToken asks the service factory for
 * services bound to one given token. Both kinds of manager share the same bundle id provider and
 * download source.
 */
using System;
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Acp.Resources.ConnectServices;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Bundle;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Data;
using Dalrotia.Spotlight.Service.ConnectServicesClient.JsonApi.Secure;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Initialization.AppInstances
{
    [ExportEx(typeof(IAppInstanceResourceManagerFactory))]
    internal class AppInstanceResourceManagerFactory : IAppInstanceResourceManagerFactory
    {
        private readonly IBundleIdProvider _bundleIdProvider;
        private readonly ISecureApiServiceFactory _apiServiceFactory;
        /// <summary>
        /// The Lazy wrappers delay resolving the default services until CreateDefault first reads
        /// Value; later calls reuse the same instances.
        /// </summary>
        private readonly Lazy<ISecureApiService<App>> _appApiService;
        private readonly Lazy<ISecureApiService<AppInstance>> _appInstanceApiService;
        private readonly IDownloadSource _downloadSource;

        public AppInstanceResourceManagerFactory(
            IBundleIdProvider bundleIdProvider,
            ISecureApiServiceFactory apiServiceFactory,
            Lazy<ISecureApiService<App>> appApiService,
            Lazy<ISecureApiService<AppInstance>> appInstanceApiService,
            IDownloadSource downloadSource)
        {
            _bundleIdProvider = bundleIdProvider;
            _apiServiceFactory = apiServiceFactory;
            _appApiService = appApiService;
            _appInstanceApiService = appInstanceApiService;
            _downloadSource = downloadSource;
        }

        public IAppInstanceResourceManager CreateDefault()
        {
            return new AppInstanceResourceManager(
                _appApiService.Value,
                _appInstanceApiService.Value,
                _bundleIdProvider,
                _downloadSource);
        }

        /// <summary>
        /// Each call creates a new pair of services fixed to this token, unlike CreateDefault,
        /// whose services come from the Lazy fields.
        /// </summary>
        public IAppInstanceResourceManager CreateForToken(OAuthToken token)
        {
            return new AppInstanceResourceManager(
                _apiServiceFactory.CreateForFixedToken<App>(token),
                _apiServiceFactory.CreateForFixedToken<AppInstance>(token),
                _bundleIdProvider,
                _downloadSource);
        }
    }
}
