/*
 * Exposes scan progress as an IObservable feed. The listener is disposable, so its owner disposes
 * it.
 */
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scan.Models;
using System;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EpScanner
{
    internal interface IProgressListener : IDisposable
    {
        IObservable<ScanProgressDto> Feed { get; }
    }
}
