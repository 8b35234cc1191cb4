/*
 * Exposes the Prime page command as an IGetPrimeCommand by dispatching to it by name with a null
 * parameter.
 */
using Dalrotia.Spotlight.Core.Ui.MainMenu.GetPrime;
using Dalrotia.Spotlight.UI.Common.AppCommands;
using Dalrotia.Spotlight.UI.Common.Commands;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.ViewModels.Commands
{
    [ExportEx(typeof(IGetPrimeCommand), IfAlreadyExported.AppendNotKeyed)]
    internal class ShowPrimePageProxyCommand : AsyncCommand, IGetPrimeCommand
    {
        /// <summary>
        /// Both sides use nameof(ShowPrimePageCommand), so the dispatched name stays equal to that
        /// command's Name.
        /// </summary>
        public ShowPrimePageProxyCommand(IAppCommandsDispatcher dispatcher)
            : base(() => dispatcher.DispatchAsync(nameof(ShowPrimePageCommand), null))
        {
        }
    }
}
