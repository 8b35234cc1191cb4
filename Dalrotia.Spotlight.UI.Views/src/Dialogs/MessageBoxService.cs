/*
 * Shows modal message dialogs in the popup of the current host. The dialog is either a registered
 * ModalDialogViewModelBase chosen by dialog kind or any view model whose view is resolved by key.
 * One dialog at a time is tracked: Show stores its view model and close callback in shared fields,
 * and Close clears them. For view models raising DialogClosed, the handler closes the dialog and
 * then runs the callback. For other view models, the callback runs inside Close.
 */
using System;
using System.Linq;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.UI.Common.EventArgs;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.ModalDialogs;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.UI.Views.Dialogs
{
    [ExportEx(typeof(IMessageBox))]
    public class MessageBoxService : IMessageBox
    {
        private readonly IMessageBoxHostSelector _hostSelector;
        private readonly IViewResolver _viewResolver;
        private readonly IUiThreadDispatcher _uiThreadDispatcher;
        private readonly System.Collections.Generic.IEnumerable<ModalDialogViewModelBase> _dialogViewModels;
        private readonly ILogger _logger = LoggerFactory.GetLogger<MessageBoxService>();

        /// <summary>
        /// Together with _messageViewmodel, this holds the state of the currently tracked dialog;
        /// Show sets both fields and Close resets both to null.
        /// </summary>
        private Action<ModalDialogResultEventArgs> _onClose;
        private IViewModel _messageViewmodel;

        public MessageBoxService(IMessageBoxHostSelector hostSelector,
            System.Collections.Generic.IEnumerable<ModalDialogViewModelBase> dialogViewModels,
            IViewResolver viewResolver, IUiThreadDispatcher uiThreadDispatcher)
        {
            _hostSelector = hostSelector;
            _dialogViewModels = dialogViewModels;
            _viewResolver = viewResolver;
            _uiThreadDispatcher = uiThreadDispatcher;
        }

        public void Show(MessageBoxDialog dialog, Action<ModalDialogResultEventArgs> onClose = null)
        {
            Show(dialog, string.Empty, null, onClose);
        }

        public void Show(MessageBoxDialog dialog, string message, string content = null, Action<ModalDialogResultEventArgs> onClose = null)
        {
            // Custom has no registered view model, so the request is logged and nothing is shown.
            if (dialog == MessageBoxDialog.Custom)
            {
                _logger.Error("Custom message dialog is not supported");
                return;
            }

            var viewModel = _dialogViewModels.Single(m => m.Dialog == dialog);
            Show(viewModel, message, content, onClose);
        }

        public void Show(IViewModel viewModel, Action<ModalDialogResultEventArgs> onClose = null)
        {
            Show(viewModel, string.Empty, null, onClose);
        }

        public void Show(IViewModel viewModel, string message, string content = null, Action<ModalDialogResultEventArgs> onClose = null)
        {
            try
            {
                if (viewModel == null)
                {
                    _logger.Error("Invalid input for showing message dialog");
                    return;
                }

                // Subscribe for OK or CANCEL button pressed
                if (viewModel is IModalDialog dialog)
                {
                    // The handler is removed again in Close, before the tracked view model is
                    // cleared.
                    dialog.DialogClosed += DialogViewModelOnDialogClosed;
                }

                // Set dialog message
                string viewName;
                if (viewModel is ModalDialogViewModelBase dialogModalViewModel)
                {
                    viewName = "ModalDialogControl";
                    // An empty message keeps the view model's existing text. A null content keeps
                    // the existing content, while an empty string replaces it.
                    if (!string.IsNullOrEmpty(message))
                    {
                        dialogModalViewModel.MessageText = message;
                    }

                    if (content != null)
                    {
                        dialogModalViewModel.Content = content;
                    }
                }
                else
                {
                    // Any other view model gets its view key from the resolver, based on its
                    // runtime type.
                    viewName = _viewResolver.GetViewKey(viewModel.GetType());
                }
                
                object view = null;
                // Views are WPF objects, so they are created and given their DataContext through
                // the UI dispatcher.
                _uiThreadDispatcher.Invoke(() =>
                {
                    view = _viewResolver.GetView(viewName);
                    if (view is System.Windows.FrameworkElement element)
                    {
                        element.DataContext = viewModel;
                    }
                });

                // Save message viewmodel and callback
                _messageViewmodel = viewModel;
                // A previously tracked dialog's callback is overwritten here without being
                // invoked.
                _onClose = onClose;

                // Show message dialog
                _logger.Debug("Showing message dialog {ViewModel}", viewModel);
                var host = _hostSelector.GetCurrent(); 
                // If no view was resolved, the view model itself is used as the popup content.
                host.MessageDialogPopupContext = view ?? viewModel;
                host.IsMessageDialogPopupOpen = true;
                (_messageViewmodel as IViewModelEvents)?.OnViewIsShown();
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Can't show message dialog {ViewModel}", viewModel);
            }
        }

        public void ShowError(string message = "", string content = "")
        {
            try
            {
                // Frame 1 skips ShowError itself, so the logged trace starts at its caller; true
                // asks for file and line information.
                var stackTrace = new System.Diagnostics.StackTrace(new System.Diagnostics.StackFrame(1, true));
                _logger.Error("ShowError: {Message} - {Content}{NewLine}{Trace}", message, content, System.Environment.NewLine, stackTrace);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "ShowError: {Message} - {Content}", message, content);
            }

            // Content is merged into the message: "Failed" with "Disk full" gives "Failed", a
            // newline, then "Disk full". With empty content, only the message is shown.
            Show(MessageBoxDialog.Error, string.IsNullOrEmpty(content) ? message : message + System.Environment.NewLine + content);
        }

        /// <summary>
        /// This has no effect unless the tracked dialog is a ModalDialogViewModelBase.
        /// </summary>
        public void UpdateContent(string content)
        {
            if (_messageViewmodel is ModalDialogViewModelBase dialogModalViewModel)
            {
                dialogModalViewModel.Content = content;
            }
        }

        public void Close()
        {
            // Closes with an Undefined result and leaves the popup content in place.
            Close(ModalDialogResult.Undefined, false);
        }

        public void Close(ModalDialogResult modalResult, bool shouldClearContent)
        {
            var host = _hostSelector.GetCurrent();
            // The call is refused when nothing is tracked or the host's popup is already closed.
            if (_messageViewmodel == null || !host.IsMessageDialogPopupOpen)
            {
                _logger.Error("No message dialog is shown to be closed");
                return;
            }

            _logger.Debug("Closing message dialog {ViewModel} with result {ModalResult}", _messageViewmodel, modalResult);
            // For IModalDialog view models, the callback is not run here. The DialogClosed handler
            // runs it after this method returns, so a direct Close call on such a dialog drops the
            // callback.
            if (_messageViewmodel is IModalDialog dialog)
            {
                dialog.DialogClosed -= DialogViewModelOnDialogClosed;
            }
            else
            {
                // View models without DialogClosed get the requested result with null as the
                // second argument.
                _onClose?.Invoke(new ModalDialogResultEventArgs(modalResult, null));
            }

            host.IsMessageDialogPopupOpen = false;
            _messageViewmodel = null;
            _onClose = null;

            // Unless content is cleared, the host keeps referencing the last view or view model;
            // the DialogClosed path always clears it.
            if (shouldClearContent)
            {
                host.MessageDialogPopupContext = null;
            }
        }

        private void DialogViewModelOnDialogClosed(object sender, ModalDialogResultEventArgs args)
        {
            // The callback is copied first because Close nulls _onClose. It runs only after the
            // host is closed and the state is reset, so a callback that opens a new dialog is not
            // undone by this Close.
            var onClose = _onClose;
            Close(args.Result, true);
            onClose?.Invoke(args);
        }
    }
}
