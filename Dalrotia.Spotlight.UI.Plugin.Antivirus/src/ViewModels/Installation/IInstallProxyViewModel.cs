/*
 * View-model contract that combines IViewModel with IViewModelEvents and adds six parameterless
 * void Show methods, one for each named installation view.
 */
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.UI.Common.Interfaces;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Installation
{
    public interface IInstallProxyViewModel : IViewModelEvents, IViewModel
    {
        void ShowIntroView();

        void ShowProgressView();

        void ShowDoneView();

        void ShowErrorView();

        void ShowRestartRequiredView();

        void ShowNoInternetConnectionView();
    }
}
