/*
 * Contract for the registration page view model: an awaitable URL setup that reports load success,
 * and a Closed event that carries a ClosingReason.
 */
using System;
using System.Threading.Tasks;
using Dalrotia.Spotlight.UI.Common;
using Dalrotia.Spotlight.UI.Common.Url;
using Dalrotia.Spotlight.UI.ViewModels.Helper.UserRegistration;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Html
{
    public interface IRegisterPageViewModel
    {
        event EventHandler<ClosingReason> Closed;
        Task<bool> SetupUrlAsync(UrlParams urlParams);
    }
}
