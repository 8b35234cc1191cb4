/*
 * Declares a Contribute call that receives a trigger and returns nothing.
 */
using Dalrotia.Spotlight.Common.Interface.Notifications;

namespace Dalrotia.Spotlight.Service.Core.Services.Licensing.Expiration
{
    public interface ITriggerContributor
    {
        void Contribute(Trigger trigger);
    }
}
