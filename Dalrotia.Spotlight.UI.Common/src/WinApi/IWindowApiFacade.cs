/*
 * Wraps native window calls: showing a window without topmost, setting, testing and removing named
 * window properties, and letting a message through. It also brings an existing window forward by
 * name or by the first of several names found.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace Dalrotia.Spotlight.UI.Common.WinApi
{
    public interface IWindowApiFacade
    {
        void ShowWindowNoTopMost(IntPtr hWnd);
        bool SetProperty(IntPtr hWnd, string name, int value);
        bool HasProperty(IntPtr hWnd, string name);
        void RemoveProperty(IntPtr hWnd, string name);
        bool AllowWindowMessage(IntPtr hWnd, uint message);
        void SwitchToRunningInstance(string windowName);
        bool SwitchToFirstFound(IEnumerable<string> windowNames);
        void ActivateWindow(Window window);
    }
}
