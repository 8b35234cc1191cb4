using System;
using System.Runtime.InteropServices;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper
{
    public class TaskBar : ITaskBar
    {
        public NativeTaskBar.TaskBarEdge GetTaskBarEdge() => NativeTaskBar.GetTaskBarEdge();

        public static class NativeTaskBar
        {
            /// <summary>
            /// The field order and types must match the shell's APPBARDATA layout, because the
            /// struct is marshalled to SHAppBarMessage by reference.
            /// </summary>
            private struct APPBARDATA : IDisposable
            {
                public int cbSize;
                public IntPtr hWnd;
                public int uCallbackMessage;
                public ABEdge uEdge;
                public RECT rc;
                public IntPtr lParam; // message specific

                /// <summary>
                /// Only clears the handle fields; it frees nothing.
                /// </summary>
                public void Dispose()
                {
                    hWnd = IntPtr.Zero;
                    lParam = IntPtr.Zero;
                }
            }

            /// <summary>
            /// Defines constants for AppBar Edges (used in APPBARDATA::uEdge)
            /// </summary>
            private enum ABEdge
            {
                /// <summary>
                /// Left
                /// </summary>
                ABE_LEFT,
                /// <summary>
                /// Top
                /// </summary>
                ABE_TOP,
                /// <summary>
                /// Right
                /// </summary>
                ABE_RIGHT,
                /// <summary>
                /// Bottom
                /// </summary>
                ABE_BOTTOM
            }

            /// <summary>
            /// Defines constants for AppBar Messages (used as the message of SHAppBarMessage)
            /// </summary>
            private enum ABMsg
            {
                /// <summary>
                /// Registers a new appbar
                /// </summary>
                ABM_NEW,
                /// <summary>
                /// Removes an appbar
                /// </summary>
                ABM_REMOVE,
                /// <summary>
                /// Queries a position
                /// </summary>
                ABM_QUERYPOS,
                /// <summary>
                /// sets position for an appbar
                /// </summary>
                ABM_SETPOS,
                /// <summary>
                /// gets state for an appbar
                /// </summary>
                ABM_GETSTATE,
                /// <summary>
                /// Gets the taskbar position
                /// </summary>
                ABM_GETTASKBARPOS,
                /// <summary>
                /// Activating
                /// </summary>
                ABM_ACTIVATE,
                /// <summary>
                /// Gets the autohide bar
                /// </summary>
                ABM_GETAUTOHIDEBAR,
                /// <summary>
                /// Sets the autohide bar
                /// </summary>
                ABM_SETAUTOHIDEBAR,
                /// <summary>
                /// window position changed
                /// </summary>
                ABM_WINDOWPOSCHANGED,
                /// <summary>
                /// Sets the state
                /// </summary>
                ABM_SETSTATE
            }

            /// <summary>
            /// Declared in the same order as ABEdge, so the cast in GetTaskBarEdge maps each shell
            /// edge one-to-one.
            /// </summary>
            public enum TaskBarEdge
            {
                Left, Top, Right, Bottom
            }

            private struct RECT
            {
                public int left, top, right, bottom;
            }

            /// <summary>
            /// The taskbar window is found by its class name, Shell_TrayWnd.
            /// </summary>
            [DllImport("user32.dll", CharSet = CharSet.Unicode)]
            internal static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

            [DllImport("shell32.dll", CallingConvention = CallingConvention.StdCall)]
            private static extern IntPtr SHAppBarMessage(ABMsg dwMessage, [In, Out] ref APPBARDATA pData);

            public static TaskBarEdge GetTaskBarEdge()
            {
                APPBARDATA barData = GetTaskBarData();

                return (TaskBarEdge)barData.uEdge;
            }

            private static APPBARDATA GetTaskBarData()
            {
                APPBARDATA barData = CreateAppBarData();
                // ABM_GETTASKBARPOS takes its shell value from its position in ABMsg. The return
                // value is ignored, so a failed call leaves uEdge at zero, which reads as Left.
                SHAppBarMessage(ABMsg.ABM_GETTASKBARPOS, ref barData);

                return barData;
            }

            private static APPBARDATA CreateAppBarData()
            {
                APPBARDATA barData =
                    new APPBARDATA {
                        hWnd = FindWindow("Shell_TrayWnd", string.Empty)
                    };

                // The shell reads cbSize to check the structure's size, so it must hold the
                // marshalled size of the whole struct.
                barData.cbSize = Marshal.SizeOf(barData);

                return barData;
            }
        }
    }
}
