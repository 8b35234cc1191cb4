/*
 * Carries progress for the view keyed by ProxyViewKey, with a WPF taskbar progress state that
 * defaults to Normal.
 */
using System.Windows.Shell;

namespace Dalrotia.Spotlight.UI.Common.Messaging
{
    public class TileProgressMessage
    {
        public double Progress { get; set; }
        public bool Cancelled { get; set; }
        public string ProxyViewKey { get; set; }
        public TaskbarItemProgressState ProgressState { get; set; } = TaskbarItemProgressState.Normal;
    }
}
