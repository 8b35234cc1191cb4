/*
 * Observable of string messages that starts once StartReceive is given a window handle source.
 */
using System;

namespace Dalrotia.Spotlight.UI.Common.WinApi
{
    public interface IWindowMessageReceiver : IObservable<string>
    {
        void StartReceive(IWindowHandleSource source);
    }
}
