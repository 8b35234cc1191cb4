using System.Threading.Tasks;
using Dalrotia.Spotlight.Core.Reactive;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.ModalDialogs.ProductUpdate
{
    /// <summary>
    /// Where a product update started from the about page stands.
    /// </summary>
    public enum ProductUpdateState
    {
        None,
        LookingForUpdates,
        UpToDate,
        UpdateFound,
        NoInternet,
        UpdateDone,
        UpdateFailed
    }

    /// <summary>
    /// Checks for a product update, installs it when the user agrees, and tells after the restart
    /// whether it succeeded.
    /// </summary>
    public interface IProductUpdateModel
    {
        IReactiveProperty<ProductUpdateState> State { get; }

        Task StartCheckForUpdatesAsync();

        void InstallUpdate();

        void DeclineUpdate();

        void RetryUpdate();

        void HandleFinishedUpdate();
    }
}
