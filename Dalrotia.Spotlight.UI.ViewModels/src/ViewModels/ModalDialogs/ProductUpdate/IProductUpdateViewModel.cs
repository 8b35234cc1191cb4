using Dalrotia.Spotlight.Core.Ui.Foundation;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.ModalDialogs.ProductUpdate
{
    /// <summary>
    /// Shows the product update dialogs as the update goes on.
    /// </summary>
    public interface IProductUpdateViewModel
    {
        void Initialize();
    }

    public interface IProductUpdateLookingDialogViewModel : IViewModel
    {
    }

    public interface IProductUpdateFoundDialogViewModel : IViewModel
    {
    }

    public interface IProductUpdateUpToDateDialogViewModel : IViewModel
    {
    }

    public interface IProductUpdateNoInternetDialogViewModel : IViewModel
    {
    }

    public interface IProductUpdateDoneDialogViewModel : IViewModel
    {
    }

    public interface IProductUpdateFailedDialogViewModel : IViewModel
    {
    }
}
