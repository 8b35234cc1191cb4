using System;
using Dalrotia.Spotlight.UI.Plugin.GameBooster.ViewModels.Settings;

namespace Dalrotia.Spotlight.UI.Plugin.GameBooster.Util
{
    /// <summary>
    /// Which button closed a settings popup.
    /// </summary>
    public class ClosePopupEventArgs : EventArgs
    {
        public ClosePopupEventArgs(PopupAction action)
        {
            Action = action;
        }

        public PopupAction Action { get; }
    }
}
