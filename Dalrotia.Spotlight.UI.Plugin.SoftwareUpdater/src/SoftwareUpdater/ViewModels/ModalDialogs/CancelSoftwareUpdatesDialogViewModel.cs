/*
 * Defines the confirmation dialog shown before software updates are cancelled. It sets the title
 * and description localization keys, the status issue image and two buttons, and closes itself
 * with a result when either button's command runs.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows.Input;
using Dalrotia.Spotlight.Core.Ui;
using Dalrotia.Spotlight.Core.Ui.Resources;
using Dalrotia.Spotlight.UI.Common;
using Dalrotia.Spotlight.UI.Common.EventArgs;
using Dalrotia.Spotlight.UI.Common.Extensions;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.ModalDialogs;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.ViewModels.ModalDialogs
{
  [ExportEx]
  public class CancelSoftwareUpdatesDialogViewModel : ModalDialogViewModelBase
  {
    private readonly IImagePathProvider _imagePathProvider;

    public override MessageBoxDialog Dialog => MessageBoxDialog.CancelSoftwareUpdatesDialog;

    /// <summary>
    /// The image path is looked up again on every read of this property.
    /// </summary>
    public override object Image => _imagePathProvider.GetImagePath("imgStatusIssue");

    public ICommand PrimaryButtonCommand => GetCommand(nameof(PrimaryButtonCommand), PrimaryButtonAction);

    public ICommand SecondaryButtonCommand => GetCommand(nameof(SecondaryButtonCommand), SecondaryButtonAction);

    public CancelSoftwareUpdatesDialogViewModel(IImagePathProvider imagePathProvider)
    {
      _imagePathProvider = imagePathProvider;

      MessageLocId =  "SWUCancelUpdatesConfirmationDialogTitle";
      ContentLocId =  "SWUCancelUpdatesConfirmationDialogDescription";

      // The first button, keep updating, closes with Ok, and the second, cancel, closes with
      // Cancel. A caller therefore sees Ok when the updates should continue, not when the
      // cancellation is confirmed.
      Buttons.AddRange(new List<MessageBoxButtonInfo>
      {
        new MessageBoxButtonInfo
        {
          AutomationId =  "btnSwuCancelUpdatesDialogKeepUpdating",
          Command = PrimaryButtonCommand,
          CaptionLocId =  "SWUCancelUpdatesConfirmationDialogKeepUpdating",
          Style = ButtonStyle.Default
        },
        new MessageBoxButtonInfo
        {
          AutomationId = "btnSwuCancelUpdatesDialogCancel",
          Command =  SecondaryButtonCommand,
          CaptionLocId =  "SWUCancelUpdatesConfirmationDialogCancel",
          Style = ButtonStyle.Attention
        }
      });
    }

    private void PrimaryButtonAction()
    {
      var eventArgs = new ModalDialogResultEventArgs(ModalDialogResult.Ok);
      RaiseDialogClosed(eventArgs);
    }

    /// <summary>
    /// Cancel here means the user confirmed stopping the updates.
    /// </summary>
    private void SecondaryButtonAction()
    {
      var eventArgs = new ModalDialogResultEventArgs(ModalDialogResult.Cancel);
      RaiseDialogClosed(eventArgs);
    }
  }
}
