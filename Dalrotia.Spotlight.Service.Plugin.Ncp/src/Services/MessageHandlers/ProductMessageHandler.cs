/*
 * Answers a Product message with a description of the installed application: culture, name,
 * version, endpoint id, install date, days installed and UI theme. The base Product is built from
 * the language service, the Oxygen configuration, the installation-date info and the active user's
 * settings. Each injected IProductEnricher then receives the same instance in collection order, so
 * it can add fields or overwrite them. An enricher that throws is logged and skipped, and the
 * enrichers after it still run, so the reply always carries Result true. The explicit
 * IMessageHandler.Handle exposes the typed reply through the untyped interface.
 */
using Dalrotia.Spotlight.Common.Utils.Logging;
using System;
using System.Collections.Generic;
using Dalrotia.Oxygen.Common;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using Dalrotia.Spotlight.Service.Plugin.Ncp.Interface.Services.MessageHandlers;
using Dalrotia.Oxygen.Ncp.Commands;
using Dalrotia.Spotlight.Service.Core.Language;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers
{
    [ExportEx(typeof(IMessageHandler), IfAlreadyExported.AppendNotKeyed)]
    internal sealed class ProductMessageHandler : IMessageHandler<Oxygen.Ncp.Commands.Product>
    {
        private readonly ILanguage _language;
        private readonly IOxygenConfiguration _oxygenConfig;
        private readonly ISpotlightInstallationDate _installInfo;
        private readonly ISettingsFactory _settingsFactory;
        private readonly IReadOnlyCollection<IProductEnricher> _productEnricher;
        
        private readonly ILogger _logger = LoggerFactory.GetLogger<ProductMessageHandler>(Component.ServiceApplicationAll);

        public ProductMessageHandler(ILanguage language, IOxygenConfiguration config,
            ISpotlightInstallationDate installInfo, ISettingsFactory settingsFactory,IReadOnlyCollection<IProductEnricher> productEnricher)
        {
            _language = language;
            _oxygenConfig = config;
            _installInfo = installInfo;
            _settingsFactory = settingsFactory;
            _productEnricher = productEnricher;
        }

        public bool CanHandle(MessageBase message)
        {
            return message.Id == ProductMessage.MessageId;
        }

        public MessageBase<Oxygen.Ncp.Commands.Product> Handle(MessageBase message)
        {
            var cultureInfo = _language.GetProductCulture();

            // A missing EndpointId becomes an empty string, while a null culture leaves
            // LanguageCode null through ?. and leaves Culture null too. The long cast truncates
            // the elapsed days, so 2.9 days gives 2.
            var product = new Oxygen.Ncp.Commands.Product
            {
                Culture = cultureInfo,
                Name = $"{ProductDefinitions.CompanyName} {ProductDefinitions.ProductName}",
                Version = ProductDefinitions.Version,
                EndpointId = _oxygenConfig.EndpointId ?? string.Empty,
                LanguageCode = cultureInfo?.Name,
                DateInstalledUtc = _installInfo.Value.ValueOrDefault(),
                DaysSinceInstalled = (long)_installInfo.ElapsedTime.ValueOrDefault().TotalDays,
                Theme = GetTheme()
            };
            
            // All enrichers mutate one shared product object in turn, so a later enricher sees the
            // earlier changes and can override them.
            foreach (var enricher in _productEnricher)
            {
                try
                {
                    enricher.Enrich(product);
                }
                catch (Exception ex)
                {
                    // The concrete type name identifies which enricher failed, and swallowing the
                    // exception keeps one faulty enricher from failing the whole product request.
                    _logger.Error(ex, "Enricher {Name} failed to enrich product", enricher.GetType().FullName);
                }
            }
            
            return new MessageBase<Oxygen.Ncp.Commands.Product>()
            {
                Result = true,
                Payload = product
            };
        }

        /// <summary>
        /// Delegates to the typed Handle, so both interface entry points produce the same reply.
        /// </summary>
        MessageBase IMessageHandler.Handle(MessageBase message)
        {
            return Handle(message);
        }


        private string GetTheme()
        {
            var userOption = _settingsFactory.GetCurrentActiveUser();

            // The theme is "Dark" in two cases: when there is no current active user, which is the
            // second Match branch, and when that user's UserInterface section has no ColorScheme
            // value, which is the Read default.
            return userOption.Match(settings => settings.Read(SettingsSections.UserInterface, "ColorScheme", "Dark"),
                () => "Dark");
        }
    }
}
