/*
 * View-model contract that switches between intro, progress, done, error and download-failed
 * views, and raises view-model and property-change events.
 */
using System.ComponentModel;
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.UI.Common.Interfaces;

namespace Dalrotia.Spotlight.UI.Plugin.SecureBrowser.ViewModels
{
    public interface IInstallProxyViewModel : IViewModelEvents, IViewModel, INotifyPropertyChanged
    {
        void ShowIntroView();
        void ShowProgressView();
        void ShowDoneView();
        void ShowErrorView();
        void ShowDownloadFailedView();
    }
}
