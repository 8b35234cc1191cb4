/*
 * Adds observable feeds to ILicenseServiceBase. LicenseChangedFeed emits System.Reactive Unit,
 * which carries no data, while MainLicenseFeed emits LicenseInformation values.
 */
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using System;
using System.Reactive;

namespace Dalrotia.Spotlight.Common.Interface.Services
{
    public interface ILicenseServiceClient : ILicenseServiceBase
    {
        IObservable<Unit> LicenseChangedFeed { get; }
        IObservable<LicenseInformation> MainLicenseFeed { get; }
    }
}
