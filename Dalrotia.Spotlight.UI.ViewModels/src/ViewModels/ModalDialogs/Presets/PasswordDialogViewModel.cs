using System.Windows.Input;
using Dalrotia.Spotlight.Core.Ui.Resources;
using Dalrotia.Spotlight.UI.Common.EventArgs;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.ModalDialogs.Presets
{
    /// <summary>
    /// The Password preset (InputPassword): Unlock closes with Ok and the entered password as the
    /// result's data, which the view hands to UnlockCommand; Cancel closes with Cancel.
    /// </summary>
    [ExportEx(typeof(ModalDialogViewModelBase))]
    public class PasswordDialogViewModel : PresetDialogViewModel
    {
        public PasswordDialogViewModel(IImagePathProvider imagePathProvider) : base(imagePathProvider, "imgStatusInfo")
        {
            MessageLocId = "PasswordDialogTitle";
            AddButton("Cancel", ButtonStyle.CaptionOnly, ModalDialogResult.Cancel);
            Buttons.Add(new MessageBoxButtonInfo
            {
                AutomationId = "AID_PasswordDialogUnlock",
                CaptionLocId = "PasswordDialogUnlock",
                Style = ButtonStyle.Primary,
                Command = UnlockCommand
            });
        }

        public override MessageBoxDialog Dialog => MessageBoxDialog.Password;

        public ICommand UnlockCommand => GetCommand<string>(nameof(UnlockCommand),
            password => RaiseDialogClosed(new ModalDialogResultEventArgs(ModalDialogResult.Ok, password)));
    }
}
