/*
 * Reports whether the firewall license is purchased, both as a current value and as an observable
 * feed. It also runs the purchase flow asynchronously.
 */
using Dalrotia.Spotlight.UI.ViewModels.Helper.Purchasing;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.UI.Plugin.Firewall.Services
{
    internal interface IFirewallUpsellFlow
    {
        bool IsLicensePurchased { get; }

        IObservable<bool> IsLicensePurchasedFeed { get; }

        Task<PurchaseFlowResult> RunAsync(CancellationToken cancellationToken = default);
    }
}
