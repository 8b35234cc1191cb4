/*
 * Declares one way of opening a URI, reporting whether it succeeded.
 */
using System;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers
{
    internal interface IUrlLaunchStrategy
    {
        bool TryLaunch(Uri uri);
    }
}
