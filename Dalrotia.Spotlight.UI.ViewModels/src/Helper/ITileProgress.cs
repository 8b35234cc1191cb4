/*
 * Sets a running or error progress value, or resets progress, for the tile identified by
 * proxyViewKey.
 */
using Dalrotia.Spotlight.UI.Common.Navigation;
using DryIocAttributes;
using System.Windows.Interop;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper
{
    public interface ITileProgress
    {
        void SetRunning(int value, string proxyViewKey);
        void SetError(int value, string proxyViewKey);
        void Reset(string proxyViewKey);
    }
}
