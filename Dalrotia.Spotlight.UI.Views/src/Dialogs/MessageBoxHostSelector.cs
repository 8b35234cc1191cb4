using System;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Views.Dialogs
{
    /// <summary>
    /// A message dialog opens inside the modal window that is open (ModalWindow is a message box
    /// host), otherwise inside the main content. The main host is resolved on first use.
    /// </summary>
    [ExportEx(typeof(IMessageBoxHostSelector))]
    public class MessageBoxHostSelector : IMessageBoxHostSelector
    {
        private readonly IModalDialogService _modalDialogService;
        private readonly Lazy<IMessageBoxHost> _mainHost;

        public MessageBoxHostSelector(IModalDialogService modalDialogService, Lazy<IMessageBoxHost> mainHost)
        {
            _modalDialogService = modalDialogService;
            _mainHost = mainHost;
        }

        public IMessageBoxHost GetCurrent() =>
            _modalDialogService.Current
                .OfType<IMessageBoxHost>()
                .ValueOr(() => _mainHost.Value);
    }
}
