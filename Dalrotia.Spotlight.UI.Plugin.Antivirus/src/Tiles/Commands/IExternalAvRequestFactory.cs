/*
 * Contract for producing an Acp Request without any arguments.
 */
using Dalrotia.Spotlight.Common.Interface.Acp;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.Tiles.Commands
{
    interface IExternalAvRequestFactory
    {
        Request Create();
    }
}
