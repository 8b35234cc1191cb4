/*
 * Declares handling of an MtsSyncOutcomeMessage, with nothing returned to the caller.
 */
using Dalrotia.Oxygen.Ncp.Commands;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers.MtsSync
{
    internal interface IMtsSyncOutcomeMessageHandler
    {
        void Handle(MtsSyncOutcomeMessage outcome);
    }
}
