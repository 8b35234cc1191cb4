/*
 * Minimal notification with the company name as its title and a close command. It uses a larger
 * window than the other built-in messages here: 450 high and 550 wide.
 */
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.UI.Application.Messaging.Interfaces;
using Dalrotia.Spotlight.UI.Application.Messaging.Models;
using Prism.Commands;
using System.Windows.Input;

namespace Dalrotia.Spotlight.UI.Application.Messaging.ViewModels
{
    internal class EmbargoViewModel : BuiltinContentViewModel
    {
        public EmbargoViewModel(IWindowPositioner windowPositioner, INotificationModel model)
            : base(windowPositioner, model, 450, 550)
        {
            CloseCommand = new DelegateCommand(RequestClose);
        }

        public string Title => ProductDefinitions.CompanyName;

        public ICommand CloseCommand { get; }
    }
}
