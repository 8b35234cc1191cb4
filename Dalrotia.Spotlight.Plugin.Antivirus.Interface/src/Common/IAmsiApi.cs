/*
 * Exposes one event that hands each AmsiDetection to its subscribers.
 */
using System;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common
{
    public interface IAmsiApi
    {
        event EventHandler<AmsiDetection> AmsiDetection;
    }
}
