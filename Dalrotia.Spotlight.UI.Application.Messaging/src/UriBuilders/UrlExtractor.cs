/*
 * Picks a message's address by chaining three builders in a fixed order: explicit, then local,
 * then online. Each builder turns away messages it does not handle by returning None, and the
 * chain moves on to the next builder. An emulated message can be handled only by the explicit
 * builder, because the online builder rejects every subclass of InProductMessage.
 */
using System;
using Dalrotia.Common.Guards;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.UI.Application.Messaging.Interfaces;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Application.Messaging.UriBuilders
{
    [ExportEx(typeof(IUrlExtractor))]
    public class UrlExtractor : IUrlExtractor
    {
        private readonly IExplicitUriBuilder _explicitUriBuilder;
        private readonly ILocalUriBuilder _localUriBuilder;
        private readonly IOnlineUriBuilder _onlineUriBuilder;

        public UrlExtractor(IExplicitUriBuilder explicitUriBuilder, ILocalUriBuilder localUriBuilder, IOnlineUriBuilder onlineUriBuilder)
        {
            _explicitUriBuilder = explicitUriBuilder;
            _localUriBuilder = localUriBuilder;
            _onlineUriBuilder = onlineUriBuilder;
        }

        public Maybe<Uri> GetUri(InProductMessage message)
        {
            Guard.NotNull(message, nameof(message));
            // Order matters here: an emulated message that carries a Uri is settled by the
            // explicit builder, even when its address is rejected and replaced with the default
            // one, so a local template is never tried for it.
            return _explicitUriBuilder.BuildUriFrom(message)
                .ValueOrMaybe(() => _localUriBuilder.BuildUriFrom(message))
                .ValueOrMaybe(() => _onlineUriBuilder.BuildUriFrom(message));
        }
    }
}
