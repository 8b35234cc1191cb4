namespace Dalrotia.Spotlight.UI.Plugin.GameBooster.ViewModels.Settings
{
    using System;
    using System.Windows.Input;
    using Dalrotia.Spotlight.UI.Plugin.GameBooster.Util;
    using Prism.Commands;

    /// <summary>
    /// A popup with Add and Cancel; closing reports which one was pressed.
    /// </summary>
    public class AddCancelPopupViewModel
    {
        public AddCancelPopupViewModel()
        {
            AddCommand = new DelegateCommand(() => OnClosePopup(PopupAction.Add));
            CancelCommand = new DelegateCommand(() => OnClosePopup(PopupAction.Cancel));
        }

        public event EventHandler<ClosePopupEventArgs> ClosePopup;

        public ICommand AddCommand { get; }

        public ICommand CancelCommand { get; }

        protected void OnClosePopup(PopupAction action)
        {
            ClosePopup?.Invoke(this, new ClosePopupEventArgs(action));
        }
    }
}
