using System;
using System.Collections.Generic;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Common.Messaging;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.UI.Resources;

namespace Dalrotia.Spotlight.UI.Application.Messaging.UriBuilders
{
    public class UriBuilderBase
    {
        private readonly ITranslationManager _translationManager;
        private readonly ILanguageConverter _languageConverter;
        private static readonly Uri BaseUri = new Uri("https://www.dalrotia.com");

        protected UriBuilderBase(ITranslationManager translationManager, ILanguageConverter languageConverter)
        {
            _translationManager = translationManager;
            _languageConverter = languageConverter;
        }

        public Maybe<Uri> BuildDefaultUriFrom(InProductMessage message)
        {
            return new UriBuilder(BaseUri)
            {
                Path = GetLanguageTag() + "/product/spotlight/ipm/" + GetSubPath(message),
                Query = GetQueryString(message.Trigger)
            }.Uri;
        }

        public static string GetQueryString(Trigger trigger)
        {
            // The copy means the additions below never change the trigger's own parameter
            // dictionary.
            var queryParameters = new Dictionary<string, string>(trigger.Parameters);
            AddDisableCookieWallParameter(queryParameters);
            AddTrackingParameters(queryParameters);
            return UriUtils.ConvertToQueryString(queryParameters);
        }

        private static void AddDisableCookieWallParameter(IDictionary<string, string> queryParameters)
        {
            queryParameters["cookiebot_off"] = "true";
        }

        private static void AddTrackingParameters(IDictionary<string, string> queryParameters)
        {
            queryParameters["utm_source"] = "spotlight";
            queryParameters["utm_medium"] = "product";
        }

        private string GetLanguageTag()
        {
            return _languageConverter.ToLanguageTag(_translationManager.CurrentLanguage);
        }

        private static string GetSubPath(InProductMessage message)
        {
            if (message.CampaignInfo != null)
            {
                // Campaign and variant names win; the trigger name is used only when CampaignInfo
                // is null.
                return message.CampaignInfo.CampaignName + "/" + message.CampaignInfo.VariantName;
            }

            return message.Trigger.Name;
        }
    }
}
