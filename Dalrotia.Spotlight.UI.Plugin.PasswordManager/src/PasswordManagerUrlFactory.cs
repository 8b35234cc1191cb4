/*
 * Builds the URLs for the web password manager dashboard and hands every other URL type to the
 * wrapped factory. The dashboard base address is chosen on each request from a registry value that
 * names the target environment; names that are unknown or absent fall back to production. The
 * query part is built by a query builder from the injected factory, which adds language, theme,
 * source, caller parameters and debug settings. The result is returned as a details object whose
 * source cannot be changed.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Dalrotia.Spotlight.UI.Common.Url;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.PasswordManager
{
    [ExportEx(typeof(IPasswordManagerUrlFactory))]
    internal sealed class PasswordManagerUrlFactory : IPasswordManagerUrlFactory, IUrlFactory
    {
        private readonly Func<IExtendedUrlQueryBuilder> _queryBuilderFactory;
        private readonly IUrlFactory _urlFactory;
        private readonly IRegistryServiceBase _registry;

        public PasswordManagerUrlFactory(Func<IExtendedUrlQueryBuilder> queryBuilderFactory, IUrlFactory urlFactory,
            IRegistryServiceBase registry)
        {
            _queryBuilderFactory = queryBuilderFactory;
            _urlFactory = urlFactory;
            _registry = registry;
        }

        /// <summary>
        /// Maps environment names to redirect pages. Keys are compared case-sensitively, so a
        /// registry value of "acc" misses "ACC" and falls back to production.
        /// </summary>
        private readonly IDictionary<string, string> _urlMapping = new Dictionary<string, string>
        {
            {"PROD", "https://spotlight.passwords.example/spotlight-redirect.html"},
            {"ACC", "https://staging.spotlight.passwords.example/spotlight-redirect.html"},
            {"DEV", "http://localhost:80/spotlight-redirect.html"},
            {"TEST", "https://test.spotlight.passwords.example/spotlight-redirect.html"},
            {"NIGHTLY", "https://nightly.spotlight.passwords.example/spotlight-redirect.html"}
        };

        public string BaseUrl
        {
            get
            {
                // A missing registry value counts as PROD. For example, a value of ACC selects the
                // staging entry, while an unlisted name such as QA fails the lookup below and also
                // returns the PROD entry.
                string targetEnvString = 
                    _registry.GetValue(new RegistryValueArgs()
                    {
                        Key = ProductDefinitions.RegKey,
                        ValueName = "PwmDashboard"
                    }) is RegistryGetValueResponse registryResponse && registryResponse.ContainsValue
                        ? (string) registryResponse.Data
                        : "PROD";

                if (!_urlMapping.ContainsKey(targetEnvString))
                {
                    return _urlMapping["PROD"];
                }

                return _urlMapping[targetEnvString];
            }
        }

        public IUrlDetails Create(UrlParams urlParams)
        {
            // Only password manager URLs are built here; every other type goes unchanged to the
            // wrapped factory.
            if (urlParams.Type != UrlType.PasswordManager)
            {
                return _urlFactory.Create(urlParams);
            }
            
            var queryBuilder = _queryBuilderFactory()
               .AddLanguage()
               .AddTheme()
               .AddSource(urlParams.Source)
               .AddCustomParams(urlParams)
               .AddDebug();

            var query = queryBuilder.Build();

            return new UrlDetails()
            {
                Uri = new Uri(string.Format("{0}?{1}", BaseUrl, query)),
                Type = urlParams.Type,
                Source = urlParams.Source
            };
        }

        public Task<IUrlDetails> CreateAsync(UrlParams urlParams)
        {
            // Completes synchronously; the URL is built before the task is returned.
            return Task.FromResult(Create(urlParams));
        }


        private sealed class UrlDetails : IUrlDetails
        {
            public Uri Uri { get; set; }

            public UrlType Type { get; set; }

            public UrlSource Source { get; set; }

            /// <summary>
            /// The source is fixed when the details are created; overriding it always throws
            /// NotSupportedException.
            /// </summary>
            public void OverrideSource(UrlSource source)
            {
                throw new NotSupportedException();
            }
        }
    }
}
