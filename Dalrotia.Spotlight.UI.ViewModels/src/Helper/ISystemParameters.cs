/*
 * Exposes the screen work area as a WPF Rect.
 */
using System.Windows;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper
{
    public interface ISystemParameters
    {
        Rect WorkArea { get; }
    }
}
