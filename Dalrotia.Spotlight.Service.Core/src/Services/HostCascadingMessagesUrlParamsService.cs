/*
 * Serves the staging engine's URL parameters to host callers as a snapshot of key and value
 * tuples.
 */
using System;
using System.Linq;
using Dalrotia.Spotlight.Common.Communication.Host;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Service.Core.Staging;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Services
{
    [ExportEx(typeof(ICascadingMessagesUrlParamsServiceHost))]
    internal sealed class HostCascadingMessagesUrlParamsService : HostBaseService, ICascadingMessagesUrlParamsServiceHost
    {
        public HostCascadingMessagesUrlParamsService(
            IHostCommunicationService host, 
            IStagingEngine staging) : base(host)
        {
            _staging = staging;
        }

        protected override Type ClientServiceType => typeof(ICascadingMessagesUrlParamsServiceClient);

        /// <summary>
        /// ToArray copies the parameters when the call is made, so later changes in the staging
        /// engine do not show in a response already returned. An empty parameter set gives an empty
        /// array, still with Success.
        /// </summary>
        public StagingGetUrlParametersResponse GetUrlParameters() => new StagingGetUrlParametersResponse
        {
            Response = EResponse.Success,
            Parameters = _staging.GetParameters()
                .Select(x => ((x.Key, x.Value)))
                .ToArray()
        };

        private readonly IStagingEngine _staging;
    }
}
