/*
 * Returns a message's own address only when the message is an emulated in-product message that
 * carries an https address on a subdomain of dalrotia.com. Other message types, and messages with
 * no address, yield None so that a later builder can try. An address that fails the check is
 * logged and replaced with the default site address from UriBuilderBase.
 */
using System;
using Dalrotia.Common.Guards;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Common.Messaging;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.UI.Application.Messaging.Interfaces;
using Dalrotia.Spotlight.UI.Resources;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.UI.Application.Messaging.UriBuilders
{
    [ExportEx(typeof(IExplicitUriBuilder))]
    public class ExplicitUriBuilder : UriBuilderBase, IExplicitUriBuilder
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<ExplicitUriBuilder>(Component.NotificationSystem);

        public ExplicitUriBuilder(ITranslationManager translationManager, ILanguageConverter languageConverter)
            : base(translationManager, languageConverter)
        {
        }

        public Maybe<Uri> BuildUriFrom(InProductMessage message)
        {
            Guard.NotNull(message, nameof(message));
            // The type pattern both filters and casts, so a plain InProductMessage, or an emulated
            // one with a null or empty Uri string, ends here with None and not the default
            // address.
            if (!(message is EmulatedInProductMessage emulatedInProductMessage) || string.IsNullOrEmpty(emulatedInProductMessage.Uri))
            {
                return Maybe.None;
            }

            // Accepts only absolute https addresses whose host ends in ".dalrotia.com". A bare
            // "dalrotia.com" host fails because the dot is required. A rejected address falls back
            // to the default site address rather than None.
            if (!Uri.TryCreate(emulatedInProductMessage.Uri, UriKind.Absolute, out var uri)
                || uri.Scheme != Uri.UriSchemeHttps
                || !uri.Host.EndsWith(".dalrotia.com", StringComparison.InvariantCultureIgnoreCase))
            {
                _logger.Warning("Invalid Uri in emulated IPM: {Uri}. Only dalrotia.com domains are allowed", emulatedInProductMessage.Uri);
                return BuildDefaultUriFrom(emulatedInProductMessage);
            }

            // The checked Uri is returned as given, with whatever path and query it already
            // carried.
            return uri;
        }
    }
}
