using System;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.SmartScan
{
    /// <summary>
    /// Checks what must be done before fixing can start (for example closing browsers).
    /// </summary>
    public interface IFixingPrerequisite
    {
        bool Check(Action onPopupClose);
    }
}
