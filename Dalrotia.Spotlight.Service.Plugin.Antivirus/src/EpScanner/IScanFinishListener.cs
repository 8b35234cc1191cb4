/*
 * Publishes finished-scan statistics as an IObservable feed. The listener is disposable, so its
 * owner disposes it.
 */
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Scanner;
using System;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EpScanner
{
    internal interface IScanFinishListener : IDisposable
    {
        IObservable<ScanStatistic> Feed { get; }
    }
}
