/*
 * Declares the view switches for the software updater screen: intro, scan progress, scan result
 * and two kinds of scan error; the intro and result views also receive the current auto-update
 * state.
 */
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.ViewModels.AppList;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.ViewModels
{
    public interface ISoftwareUpdaterProxyViewModel : IViewModel, IViewModelEvents
    {
        void ShowIntroView(AutoUpdateState autoUpdateState);

        void ShowScanProgressView();

        void ShowScanResultView(AppViewModelCollection apps, AutoUpdateState autoUpdateState);

        void ShowScanGeneralErrorView();

        void ShowScanNoInternetConnectionErrorView();
    }
}
