/*
 * Combinable bit flags for alert window behaviour.
 */
using System;

namespace Dalrotia.Oxygen.Ncp.Bridge.Api.Alert
{
    [Flags]
    public enum AlertWindowStyle
    {
        None = 0x0,
        AlwaysOnTop = 0x1,
        Movable = 0x2,
        Minimizable = 0x4,
        /// <summary>
        /// The last three names reuse existing bits and add no new ones.
        /// </summary>
        Pinned = AlwaysOnTop,
        PreAppTaskBar = Minimizable,
        AllowMinimize = Minimizable
    }
}
