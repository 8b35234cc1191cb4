/*
 * Contract for the optional emulated in-product messages read from the command line.
 */
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.UI.Application.Messaging.CommandLine
{
    public interface ICommandLineArgs
    { 
        Maybe<EmulatedInProductMessage[]> Messages { get; }
    }
}
