/*
 * Produces the default dalrotia.com address for plain online messages. Only an object whose exact
 * runtime type is InProductMessage and whose content source is Online qualifies, and the address
 * itself comes from UriBuilderBase.BuildDefaultUriFrom.
 */
using Dalrotia.Common.Guards;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Common.Messaging;
using Dalrotia.Spotlight.UI.Application.Messaging.Interfaces;
using Dalrotia.Spotlight.UI.Resources;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Application.Messaging.UriBuilders
{
    [ExportEx(typeof(IOnlineUriBuilder))]
    public class OnlineUriBuilder : UriBuilderBase, IOnlineUriBuilder
    {
        public OnlineUriBuilder(ITranslationManager translationManager, ILanguageConverter languageConverter)
            : base(translationManager, languageConverter)
        {
        }

        public Maybe<System.Uri> BuildUriFrom(InProductMessage message)
        {
            Guard.NotNull(message, nameof(message));
            // This is an exact type comparison, not "is", so subclasses such as
            // EmulatedInProductMessage are turned away even when their source is Online.
            if (message.GetType() != typeof(InProductMessage))
            {
                return Maybe.None;
            }

            if (message.ContentSource != ContentSource.Online)
            {
                return Maybe.None;
            }

            return BuildDefaultUriFrom(message);
        }
    }
}
