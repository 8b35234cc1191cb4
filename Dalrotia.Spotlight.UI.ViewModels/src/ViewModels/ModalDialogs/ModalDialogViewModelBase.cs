using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Dalrotia.Spotlight.UI.Common.EventArgs;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Common.ViewModels;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.ModalDialogs
{
    /// <summary>
    /// A dialog shown in the common modal dialog control: an image, a message and a content text
    /// (given as text keys, or set directly by the message box), and a row of buttons. Dialog names
    /// the preset the message box looks it up by.
    /// </summary>
    public abstract class ModalDialogViewModelBase : ViewModel, IModalDialog
    {
        private string _messageText;
        private string _content;

        public event EventHandler<ModalDialogResultEventArgs> DialogClosed;

        public abstract MessageBoxDialog Dialog { get; }

        public virtual object Image => null;

        public Brush ImageBrushOverride { get; set; }

        public string MessageLocId { get; set; }

        public string ContentLocId { get; set; }

        /// <summary>
        /// The message set by the message box, otherwise the translation of MessageLocId.
        /// </summary>
        public string MessageText
        {
            get => _messageText ?? Translate(MessageLocId);
            set => SetProperty(ref _messageText, value);
        }

        /// <summary>
        /// The content set by the message box, otherwise the translation of ContentLocId.
        /// </summary>
        public string Content
        {
            get => _content ?? Translate(ContentLocId);
            set => SetProperty(ref _content, value);
        }

        public TextAlignment ContentTextAlignment { get; set; } = TextAlignment.Left;

        public bool ShowButtonsVertically { get; set; }

        public List<MessageBoxButtonInfo> Buttons { get; } = new List<MessageBoxButtonInfo>();

        protected void RaiseDialogClosed(ModalDialogResultEventArgs args)
        {
            DialogClosed?.Invoke(this, args);
        }

        private string Translate(string locId)
        {
            return string.IsNullOrEmpty(locId) || Translation == null ? string.Empty : Translation.Translate(locId);
        }
    }
}
