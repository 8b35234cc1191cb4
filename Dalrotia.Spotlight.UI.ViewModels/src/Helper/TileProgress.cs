/*
 * Turns integer percentages into taskbar progress updates, sending a TileProgressMessage through
 * the default Messenger with a fraction, a state and the target view's proxyViewKey.
 * SetRunning(45, key) sends 0.45 with the Normal state, SetError sends the same fraction with the
 * Error state, and Reset sends 0 with None.
 */
using System.Windows.Shell;
using Dalrotia.Spotlight.UI.Common.Messaging;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper
{
    [ExportEx(typeof(ITileProgress))]
    internal class TileProgress : ITileProgress
    {
        public void SetRunning(int value, string proxyViewKey) => 
            UpdateProgress(value / 100.0, TaskbarItemProgressState.Normal, proxyViewKey);

        public void SetError(int value, string proxyViewKey)
            => UpdateProgress(value / 100.0, TaskbarItemProgressState.Error, proxyViewKey);

        public void Reset(string proxyViewKey)
            => UpdateProgress(0, TaskbarItemProgressState.None, proxyViewKey);

        private void UpdateProgress(double value, TaskbarItemProgressState taskbarState, string proxyViewKey)
        {
            Messenger.Default.Send(new TileProgressMessage {Progress = value, ProgressState = taskbarState, ProxyViewKey = proxyViewKey});
        }
    }
}
