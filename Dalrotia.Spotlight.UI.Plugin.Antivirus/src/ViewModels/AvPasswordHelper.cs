/*
 * Shows a password-input dialog and checks the entered text with the antivirus service before
 * running the given action. A wrong password or a failed call reopens the same dialog with a
 * translated warning, so the prompt repeats until a correct password is entered or the user
 * cancels.
 */
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Response;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Services;
using Dalrotia.Spotlight.UI.Common.EventArgs;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Resources;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels
{
    public static class AvPasswordHelper
    {
        public static void ShowPasswordDialog(IAntivirusModuleServiceClient antivirusModuleServiceClient, IMessageBox messageBox, System.Action action, System.Action cancelAction = null, string passwordDialogWarning = "")
        {
            messageBox.Show(MessageBoxDialog.InputPassword, string.Empty, passwordDialogWarning, args =>
            {
                if (args.Result == ModalDialogResult.OK && args.Data is string enteredPassword)
                {
                    IsPasswordCorrectResponse response = antivirusModuleServiceClient.IsPasswordCorrect(new IsPasswordCorrectArgs { Password = enteredPassword });

                    // A service error counts the same as a wrong password, so it also prompts
                    // again instead of running the action.
                    if (response.Response != Dalrotia.Spotlight.Common.Interface.Response.EResponse.Success || !response.Correct)
                    {
                        ShowPasswordDialog(antivirusModuleServiceClient, messageBox, action, cancelAction, TranslationManager.Instance.Translate("AVPasswordInvalid"));
                    }
                    else
                    {
                        action?.Invoke();
                    }
                }
                else
                {
                    // Any result other than OK, or OK without string data, runs the optional
                    // cancel action.
                    cancelAction?.Invoke();
                }
            });
        }
    }
}
