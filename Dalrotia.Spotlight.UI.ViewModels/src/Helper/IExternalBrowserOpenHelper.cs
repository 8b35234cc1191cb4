/*
 * Contract for opening purchase-related pages in an external browser. It extends
 * IBrowserPaymentUrlOpener with opening the plans page for given URL parameters and opening the
 * registration page, both asynchronously. Any implementation must also provide the inherited
 * members.
 */
using Dalrotia.Common.Guards;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Networking.Url;
using Dalrotia.Spotlight.UI.Common.Url;
using Dalrotia.Spotlight.UI.ViewModels.Commands;
using Dalrotia.Spotlight.UI.ViewModels.Helper.Purchasing;
using DryIocAttributes;
using System.Threading.Tasks;
using Dalrotia.Spotlight.UI.ViewModels.Helper.UserRegistration;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper
{
    public interface IExternalBrowserOpenHelper : IBrowserPaymentUrlOpener
    {
        Task OpenPlansPageAsync(UrlParams urlParams);
        Task OpenRegisterPageAsync();
    }
}
