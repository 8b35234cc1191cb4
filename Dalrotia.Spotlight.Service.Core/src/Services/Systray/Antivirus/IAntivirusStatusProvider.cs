/*
 * Returns the current antivirus status wrapped in Maybe, so there may be no status.
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Services.Systray;

namespace Dalrotia.Spotlight.Service.Core.Services.Systray.Antivirus
{
    interface IAntivirusStatusProvider
    {
        Maybe<AntivirusStatus> GetStatus();
    }
}
