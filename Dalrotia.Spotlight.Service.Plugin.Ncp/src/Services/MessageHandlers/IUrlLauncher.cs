/*
 * Declares opening a URI under a given UrlLaunchMode, reporting success as a bool.
 */
using System;
using Dalrotia.Oxygen.Ncp;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers
{
    internal interface IUrlLauncher
    {
        bool TryLaunch(Uri uri, UrlLaunchMode mode);
    }
}
