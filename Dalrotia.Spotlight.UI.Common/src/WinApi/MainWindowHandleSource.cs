using System;
using System.Windows.Interop;
using System.Windows;
using System.Windows.Media;

namespace Dalrotia.Spotlight.UI.Common.WinApi
{
    /// <summary>
    /// The window handle and message hook of the window that shows the given visual.
    /// </summary>
    public sealed class MainWindowHandleSource : IWindowHandleSource
    {
        private readonly HwndSource _source;

        public MainWindowHandleSource(Visual visual)
        {
            _source = (HwndSource)PresentationSource.FromVisual(visual);
        }

        public IntPtr Handle => _source.Handle;

        public void AddHook(HwndSourceHook hook) => _source.AddHook(hook);
    }
}
