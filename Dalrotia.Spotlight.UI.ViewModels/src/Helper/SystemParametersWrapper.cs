/*
 * Exposes the desktop work area from WPF SystemParameters through ISystemParameters, read again on
 * every access.
 */
using System.Windows;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper
{
    [ExportEx(typeof(ISystemParameters))]
    public class SystemParametersWrapper : ISystemParameters
    {
        public Rect WorkArea => SystemParameters.WorkArea;
    }
}
