/*
 * Exposes a window handle and lets callers add a message hook to it.
 */
using System;
using System.Windows.Interop;

namespace Dalrotia.Spotlight.UI.Common.WinApi
{
    public interface IWindowHandleSource
    {
        void AddHook(HwndSourceHook hook);

        IntPtr Handle { get; }
    }
}
