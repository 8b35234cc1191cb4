/*
 * Mirrors the dialog content source into a bindable Content property and offers a command that
 * closes it.
 */
namespace Dalrotia.Spotlight.Core.Ui.Shell
{
    using System;
    using System.Windows.Input;
    using Foundation;
    using Prism.Commands;

    internal sealed class OverlayViewModel : DisposableViewModel, IOverlayViewModel
    {
        private IViewModel _content;

        public OverlayViewModel(IOverlayContentSource contentSource)
        {
            CloseCommand = new DelegateCommand(Close);
            AddAnchor(contentSource.Subscribe(c => Content = c));
        }

        public IViewModel Content
        {
            get => _content;
            private set => SetProperty(ref _content, value);
        }

        public ICommand CloseCommand { get; }

        private void Close()
        {
            // Clears only this view model's Content; the source keeps its value, and its next
            // emission sets Content again.
            Content = null;
        }
    }
}
