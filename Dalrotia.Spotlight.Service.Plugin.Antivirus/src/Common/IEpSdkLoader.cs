/*
 * Loads and returns the endpoint protection proxy. The loader is IDisposable, so its owner must
 * dispose it.
 */
using System;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Common
{
    public interface IEpSdkLoader: IDisposable
    {
        IEndpointProtectionProxy Load();
    }
}
