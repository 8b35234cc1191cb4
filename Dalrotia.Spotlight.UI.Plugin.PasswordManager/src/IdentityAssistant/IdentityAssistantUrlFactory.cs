/*
 * Builds URLs for the identity assistant. The FAQ type gets a URL built here, and every other type
 * is passed to the general IUrlFactory. The FAQ URL combines the backend domain, a language
 * segment from the current UI language, and a query with source, custom parameters, theme and
 * debug values. The async variant only wraps the synchronous result in a completed task.
 */
using Dalrotia.Spotlight.Common.Utils.Configuration;
using Dalrotia.Spotlight.UI.Common.Url;
using Dalrotia.Spotlight.UI.Resources;
using DryIocAttributes;
using System;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.UI.Plugin.PasswordManager.IdentityAssistant
{
    [ExportEx(typeof(IIdentityAssistantUrlFactory))]
    internal class IdentityAssistantUrlFactory : IIdentityAssistantUrlFactory
    {
        /// <summary>
        /// Invoked once for each FAQ URL instead of holding a single builder instance.
        /// </summary>
        private readonly Func<IExtendedUrlQueryBuilder> _queryBuilderFactory;
        private readonly IUrlFactory _urlFactory;
        private readonly IDomainProvider _domainProvider;
        private readonly ITranslationManager _translation;

        public IdentityAssistantUrlFactory(Func<IExtendedUrlQueryBuilder> queryBuilderFactory,
            IUrlFactory urlFactory, IDomainProvider domainProvider, ITranslationManager translation)
        {
            _queryBuilderFactory = queryBuilderFactory;
            _urlFactory = urlFactory;
            _domainProvider = domainProvider;
            _translation = translation;
        }

        public IUrlDetails Create(UrlParams urlParams)
        {
            switch (urlParams.Type)
            {
                case UrlType.IdentityAssistantFaq:
                    {
                        var language = GetLanguage();

                        var query = _queryBuilderFactory()
                                    .AddSource(urlParams.Source)
                                    .AddCustomParams(urlParams)
                                    .AddTheme()
                                    .AddDebug()
                                    .Build();

                        // For example, with language de the path is /de/faq/identity-assistant,
                        // followed by the built query. The URL type and source are carried into
                        // the details unchanged.
                        return new UrlDetails(new Uri($"https://spotlight.{_domainProvider.BackendDomain}/{language}/faq/identity-assistant?{query}"),
                            urlParams.Type, urlParams.Source);
                    }

                default:
                    return _urlFactory.Create(urlParams);
            }
        }

        public Task<IUrlDetails> CreateAsync(UrlParams urlParams)
        {
            // No asynchronous work is done, so the task is already complete when returned.
            return Task.FromResult(Create(urlParams));
        }

        private string GetLanguage()
        {
            var cultureInfo = _translation.CurrentLanguage;

            // Only pt-br, zh-cn and zh-tw keep their full lowercased tag. For example, pt-BR
            // becomes pt-br, while de-DE falls back to its two-letter name de.
            var tag = cultureInfo.IetfLanguageTag.ToLower();

            return tag == "pt-br" || tag == "zh-cn" || tag == "zh-tw"
                ? tag
                : cultureInfo.TwoLetterISOLanguageName;
        }
    }
}
