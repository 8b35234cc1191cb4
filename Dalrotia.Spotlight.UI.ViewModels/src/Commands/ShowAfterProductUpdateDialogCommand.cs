/*
 * Finishes a product update through the product update model, and can be run both as an app
 * command and as a command-line action. The view model is initialized once in the constructor and
 * not kept. ExecuteAsync only calls HandleFinishedUpdate and returns a completed task.
 */
using Dalrotia.Spotlight.Common.Interface.CommandLine;
using Dalrotia.Spotlight.Core.Ui.Commands.AppCommands;
using Dalrotia.Spotlight.UI.Common.CommandLineActions;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.ModalDialogs.ProductUpdate;
using DryIocAttributes;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.UI.ViewModels.Commands
{
    [ExportEx(typeof(IAppCommand), IfAlreadyExported.AppendNotKeyed)]
    [ExportEx(typeof(ICommandLineAction), IfAlreadyExported.AppendNotKeyed)]
    public class ShowAfterProductUpdateDialogCommand : IAppCommand, ICommandLineAction
    {
        private readonly IProductUpdateModel _productUpdateModel;

        public ShowAfterProductUpdateDialogCommand(
            IProductUpdateModel productUpdateModel,
            IProductUpdateViewModel productUpdateViewModel)
        {
            _productUpdateModel = productUpdateModel;
            // Initialize runs during construction, so it has already happened before the first
            // ExecuteAsync call.
            productUpdateViewModel.Initialize();
        }

        public string Name => nameof(ShowAfterProductUpdateDialogCommand);

        public CommandLineActionId ActionId => CommandLineActionId.ShowAfterProductUpdateDialog;

        public Task ExecuteAsync(string parameter)
        {
            _productUpdateModel.HandleFinishedUpdate();
            return Task.CompletedTask;
        }
    }
}
