using Dalrotia.Spotlight.Common.Interface.Reboot;
using Dalrotia.Spotlight.Core.Ui.Resources;
using Dalrotia.Spotlight.UI.Common.EventArgs;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.ModalDialogs.Presets
{
    /// <summary>
    /// The RestartNeeded preset (RestartRequired, Reboot and the other names of it): Restart now
    /// has the service restart the computer and closes with Restart; Later closes with Later.
    /// </summary>
    [ExportEx(typeof(ModalDialogViewModelBase))]
    public class RestartNeededDialogViewModel : PresetDialogViewModel
    {
        private readonly IRebootServiceClient _reboot;

        public RestartNeededDialogViewModel(IImagePathProvider imagePathProvider, IRebootServiceClient reboot) : base(imagePathProvider, "imgStatusInfo")
        {
            _reboot = reboot;
            MessageLocId = "DashboardStateRestartRequiredTitle";
            ContentLocId = "DashboardStateRestartRequiredSubTitle";
            AddButton("NotificationContentRestartNowBtnLabel", ButtonStyle.Primary, ModalDialogResult.Restart);
            AddButton("NotificationContentRestartLaterBtnLabel", ButtonStyle.Secondary, ModalDialogResult.Later);
        }

        public override MessageBoxDialog Dialog => MessageBoxDialog.RestartNeeded;

        protected override void OnButton(ModalDialogResult result)
        {
            if (result == ModalDialogResult.Restart)
            {
                _reboot.Reboot();
            }

            base.OnButton(result);
        }
    }
}
