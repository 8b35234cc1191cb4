/*
 * Contract for putting a view model on screen as a dialog and for closing it again.
 */
namespace Dalrotia.Spotlight.Core.Ui.Shell
{
    using Dalrotia.Spotlight.Core.Ui.Foundation;

    public interface IDialogService
    {
        void Show(IViewModel viewModel);

        void Close();
    }
}
