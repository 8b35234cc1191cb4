/*
 * Opens product web pages in the default browser, filling each URL template from IProductUrl with
 * a language code derived from the translation manager's current culture. Help and customer
 * service limit the code to a fixed list and fall back to its first entry. The other pages pass
 * the derived code straight into the template. URLs given as strings are checked to be well-formed
 * absolute URIs before launch; invalid ones are only logged as errors, so nothing opens and the
 * user sees no message.
 */
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.UI.Resources;
using DryIocAttributes;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Serilog;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper
{
    [ExportEx(typeof(IProductUrlManager))]
    public class ProductUrlManager : IProductUrlManager
    {
        private readonly IProductUrl _productUrl;
        private readonly IDefaultBrowserLauncher _defaultBrowserLauncher;
        private readonly ITranslationManager _translationManager;
        private readonly ILogger _logger = LoggerFactory.GetLogger<ProductUrlManager>();

        public ProductUrlManager(IProductUrl productUrl, IDefaultBrowserLauncher defaultBrowserLauncher, ITranslationManager translationManager)
        {
            _productUrl = productUrl;
            _defaultBrowserLauncher = defaultBrowserLauncher;
            _translationManager = translationManager;
        }

        public void OpenHelp()
        {
            var supportedHelpLanguages = new List<string> {
                "en-us",
                "de"
            };

            string defaultLanguage = supportedHelpLanguages[0];
            // Matching is by prefix: "de" gives "de" and "en" gives "en-us", while "fr" or "pt-br"
            // find no entry and fall back to "en-us".
            string currentLanguage = supportedHelpLanguages.FirstOrDefault(lang => lang.StartsWith(CurrentLanguage)) ?? defaultLanguage;

            OpenUrlInternal(string.Format(_productUrl.Help, currentLanguage));
        }

        public void OpenSupport()
        {
            OpenUrlInternal(string.Format(_productUrl.Support, CurrentLanguage));
        }

        public void OpenEula()
        {
            OpenUrlInternal(string.Format(_productUrl.Eula, CurrentLanguage));
        }

        public void OpenPrivacy()
        {
            OpenUrlInternal(string.Format(_productUrl.Privacy, CurrentLanguage));
        }

        public void OpenTermsAndConditions()
        {
            OpenUrlInternal(string.Format(_productUrl.Terms, CurrentLanguage));
        }

        public void OpenHowToCancelRenewal()
        {
            OpenUrlInternal(string.Format(_productUrl.CancellationAndRefund, CurrentLanguage));
        }

        public void OpenCustomerService()
        {
            var supportedCustomerCarre = new List<string> {
                "en-us",
                "de",
                "fr",
                "it"
            };

            var defaultLanguage = supportedCustomerCarre[0];
            // Same prefix rule over four entries: "it" gives "it", while "es" falls back to
            // "en-us".
            var currentLanguage = supportedCustomerCarre.FirstOrDefault(lang => lang.StartsWith(CurrentLanguage)) ?? defaultLanguage;

            OpenUrlInternal(string.Format(_productUrl.CustomerService, currentLanguage));
        }

        public void OpenVpnEmbargoIndiaInfo()
        {
            OpenUrlInternal(_productUrl.GetVpnEmbargoIndiaInfoUri(CurrentCulture));
        }

        public void OpenCustom(Uri url)
        {
            OpenUrlInternal(url.AbsoluteUri);
        }

        /// <summary>
        /// Computed afresh on every read, so a change of UI language applies to the next URL
        /// opened.
        /// </summary>
        private string CurrentLanguage => GetLanguage();

        private string GetLanguage()
        {
            // pt-BR, zh-CN and zh-TW keep their full lowercased tag, such as "zh-tw", so the two
            // Chinese variants stay distinct; any other culture, such as fr-CA, reduces to its
            // two-letter code "fr".
            var tag = CurrentCulture.IetfLanguageTag.ToLower();

            return tag == "pt-br" || tag == "zh-cn" || tag == "zh-tw"
                ? tag
                : CurrentCulture.TwoLetterISOLanguageName.ToLower();
        }

        private CultureInfo CurrentCulture => _translationManager.CurrentLanguage;

        private void OpenUrlInternal(string url)
        {
            // A relative or malformed string, such as a template that was filled wrongly, is
            // logged and nothing is opened.
            if (Uri.IsWellFormedUriString(url, UriKind.Absolute))
            {
                OpenUrlInternal(new Uri(url));
            }
            else
            {
                _logger.Error("Product url is not valid: {Url}", url);
            }
        }

        private void OpenUrlInternal(Uri uri)
        {
            _logger.Verbose("Opening product url: {Url}", uri);
            _defaultBrowserLauncher.Open(uri);
        }
    }
}
