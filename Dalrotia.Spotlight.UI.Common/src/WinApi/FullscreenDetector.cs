using System.Runtime.InteropServices;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Common.WinApi
{
    /// <summary>
    /// Asks the shell whether the user may be disturbed: a full-screen application, a Direct3D
    /// full-screen game or presentation mode count as full screen.
    /// </summary>
    [ExportEx(typeof(IFullscreenDetector))]
    public class FullscreenDetector : IFullscreenDetector
    {
        public bool IsFullScreen()
        {
            if (NativeMethods.SHQueryUserNotificationState(out var state) != 0)
            {
                return false;
            }

            return state == UserNotificationState.Busy
                   || state == UserNotificationState.RunningDirect3DFullScreen
                   || state == UserNotificationState.PresentationMode;
        }

        private enum UserNotificationState
        {
            NotPresent = 1,
            Busy = 2,
            RunningDirect3DFullScreen = 3,
            PresentationMode = 4,
            AcceptsNotifications = 5,
            QuietTime = 6,
            App = 7
        }

        private static class NativeMethods
        {
            [DllImport("shell32.dll")]
            public static extern int SHQueryUserNotificationState(out UserNotificationState state);
        }
    }
}
