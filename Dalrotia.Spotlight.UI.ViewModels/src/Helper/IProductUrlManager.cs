/*
 * Contract for opening product web pages: help, support, legal texts, renewal cancellation,
 * customer service, VPN embargo info, or any given URL. Every member returns void.
 * ShowSupportPageCommand calls OpenSupport when no logged-in support URL is available.
 */
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.UI.Common.Url;
using Dalrotia.Spotlight.UI.ViewModels.Commands;
using DryIocAttributes;
using System;
using Serilog;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper
{
    public interface IProductUrlManager
    {
        void OpenCustom(Uri url);
        void OpenHelp();
        void OpenSupport();
        void OpenEula();
        void OpenPrivacy();
        void OpenTermsAndConditions();
        void OpenHowToCancelRenewal();
        void OpenCustomerService();
        void OpenVpnEmbargoIndiaInfo();
    }
}
