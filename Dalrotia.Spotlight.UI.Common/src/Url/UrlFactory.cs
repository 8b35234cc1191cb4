/*
 * Builds spotlight view URLs locally, with no backend call. It combines the backend domain, a
 * language segment, the page name from the page lookup and a query string from a query builder
 * taken from the factory.
 */
using System;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Utils.Configuration;
using Dalrotia.Spotlight.Common.Utils.Networking.Url;
using Dalrotia.Spotlight.UI.Resources;
using DryIoc;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Common.Url
{
    [ExportEx(typeof(IUrlFactory))]
    internal sealed class UrlFactory : IUrlFactory
    {
        private readonly Func<IExtendedUrlQueryBuilder> _queryBuilderFactory;
        private readonly IDomainProvider _domainProvider;
        private readonly IPageLookup _pageLookup;
        private readonly ITranslationManager _translation;

        public UrlFactory(Func<IExtendedUrlQueryBuilder> queryBuilderFactory, ITranslationManager translation,
            IDomainProvider domainProvider, IPageLookup pageLookup)
        {
            _queryBuilderFactory = queryBuilderFactory;
            _translation = translation;
            _domainProvider = domainProvider;
            _pageLookup = pageLookup;
        }

        public IUrlDetails Create(UrlParams urlParams)
        {
            var language = GetLanguage();
            var section = _pageLookup.GetPage(urlParams.Type);
            // A builder is taken from the factory on every call. Timestamp, source, custom, theme
            // and debug parameters are then added in this order.
            var parameters = _queryBuilderFactory()
                .AddStartTimeStamp()
                .AddSource(urlParams.Source)
                .AddCustomParams(urlParams)
                .AddTheme()
                .AddDebug()
                .Build();

            return new UrlDetails(new Uri(
                    $"https://spotlight.{_domainProvider.BackendDomain}/{language}/view/{section}?{parameters}"), urlParams.Type,
                        urlParams.Source);
        }

        public Task<IUrlDetails> CreateAsync(UrlParams urlParams)
        {
            // Completes synchronously and only wraps Create.
            return Task.FromResult(Create(urlParams));
        }

        private string GetLanguage()
        {
            var language = _translation.CurrentLanguage;
            var languageTag = language.IetfLanguageTag.ToLower();

            // Only these three regional tags are kept whole. Example: pt-BR gives "pt-br", while
            // de-DE gives just "de".
            if (languageTag == "pt-br" || languageTag == "zh-cn" || languageTag == "zh-tw")
                return languageTag;
            
            return language.TwoLetterISOLanguageName;
        }
    }
}
