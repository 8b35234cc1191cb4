/*
 * Declares a single event that hands AmsiDetection values to subscribers; the interface has no
 * methods.
 */
using System;

using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk.Interfaces
{
    interface IAmsiApi
    {
        event EventHandler<AmsiDetection> AmsiDetection;
    }
}
