/*
 * Messaging view model whose content is loaded from a Uri passed to SetupUrl.
 */
using System;
using Dalrotia.Spotlight.UI.Application.Messaging.ViewModels;

namespace Dalrotia.Spotlight.UI.Application.Messaging.Interfaces
{
    public interface IWebContentViewModel : IMessagingViewModel, IClosedAware
    {
        void SetupUrl(Uri uri);
    }
}
