/*
 * Creates REST clients that send requests through the injected message invoker and request factory
 * and convert responses with the country info converter. Each Create call returns a new
 * RestClient, and every client it makes shares the same three dependencies.
 */
using System.Diagnostics.CodeAnalysis;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.CountryInfo
{
    [ExportEx(typeof(IRestClientFactory))]
    [SuppressMessage("ReSharper", "IntroduceOptionalParameters.Global", Justification = "Reviewed. Suppression is OK here.")]
    internal sealed class RestClientFactory : IRestClientFactory
    {
        private readonly Rest.Http.IHttpMessageInvoker _invoker;
        private readonly Rest.Http.IHttpRequestMessageFactory _requestFactory;
        private readonly ICountryInfoRestResponseConverter    _restResponseConverter;
        
        public RestClientFactory(Rest.Http.IHttpMessageInvoker invoker, Rest.Http.IHttpRequestMessageFactory requestFactory, ICountryInfoRestResponseConverter restResponseConverter)
        {
            _invoker                = invoker;
            _requestFactory         = requestFactory;
            _restResponseConverter  = restResponseConverter;
        }
        
        public Rest.IRestClient Create()
        {
            // The converter throws NotSupportedException for any result type other than
            // Maybe<ICountryInfo>.
            return new Rest.RestClient(_invoker, _requestFactory, _restResponseConverter);
        }
    }
}
