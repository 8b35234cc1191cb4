/*
 * Base for built-in notification view models. It holds the notification model and the current
 * message, and exposes a bindable window size and position. It also declares the events that
 * hosting code listens to. Size is fixed at construction and passed to the window positioner, and
 * the point it returns becomes Top and Left. Derived classes call RequestClose to raise
 * CloseRequested, and OnClosed raises Closed for the current Message. Message has a public setter
 * and is not assigned in this class, so it is null until someone sets it.
 */
using System;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.UI.Application.Messaging.Arguments;
using Dalrotia.Spotlight.UI.Application.Messaging.Interfaces;
using Dalrotia.Spotlight.UI.Application.Messaging.Models;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using System.Windows;

namespace Dalrotia.Spotlight.UI.Application.Messaging.ViewModels
{
    internal abstract class BuiltinContentViewModel : ViewModel, IMessagingViewModel, IMessageBoxHost
    {
        private readonly IWindowPositioner _windowPositioner;
        private double _width;
        private double _height;
        private double _left;
        private double _top;
        private bool _messageDialogPopupIsOpen;
        private object _messageDialogPopupContext;

        public event EventHandler<InProductMessageClosedEventArgs> Closed;
        public event EventHandler<InProductMessageShownEventArgs> Shown;
        public event EventHandler<InProductMessageEventArgs> Cancelled;

        /// <summary>
        /// Constructor used by the derived classes in this folder; it passes null telemetry and a
        /// null translator on to the base view model.
        /// </summary>
        protected BuiltinContentViewModel(IWindowPositioner windowPositioner, INotificationModel model, double height = 292,
            double width = 440) : this(windowPositioner, model, null, null, height, width)
        {
        }

        protected BuiltinContentViewModel(IWindowPositioner windowPositioner, INotificationModel model,
                                          ITelemetryServiceClient telemetry, ITranslator translator,
                                          double height = 292, double width = 440)
            : base(telemetry, translator, null)
        {
            _windowPositioner = windowPositioner;
            Model = model;
            _height = height;
            _width = width;

            // Reads back the height and width just assigned, so the positioner receives the
            // requested size. For example, 307 and the default 440 give a 440 by 307 Size.
            SetWindowPositionAndSize(new Size {Height = Height, Width = Width});
        }

        public INotificationModel Model { get; }
        public InProductMessage Message { get; set; }
        public bool IsSubheaderVisible => true;
        public virtual double SubtitleTextSize => 18;

        public double Height
        {
            get => _height;
            set => SetProperty(ref _height, value);
        }

        public double Width
        {
            get => _width;
            set => SetProperty(ref _width, value);
        }

        public double Top
        {
            get => _top;
            set => SetProperty(ref _top, value);
        }

        public double Left
        {
            get => _left;
            set => SetProperty(ref _left, value);
        }

        public bool IsMessageDialogPopupOpen
        {
            get => _messageDialogPopupIsOpen;
            set => SetProperty(ref _messageDialogPopupIsOpen, value);
        }

        public object MessageDialogPopupContext
        {
            get => _messageDialogPopupContext;
            set => SetProperty(ref _messageDialogPopupContext, value);
        }

        public event EventHandler CloseRequested;

        /// <summary>
        /// Does nothing when the view is shown.
        /// </summary>
        public override void OnShowView(object previousViewModel)
        {
        }

        public virtual void OnClosed()
        {
            // The reason is always UserClosing, however the close came about.
            Closed?.Invoke(this, new InProductMessageClosedEventArgs(Message, CloseReason.UserClosing));
        }

        /// <summary>
        /// Asks the positioner where a message area of this size belongs. The returned point's Y
        /// becomes Top and its X becomes Left, after Width and Height are updated from the same
        /// size.
        /// </summary>
        protected void SetWindowPositionAndSize(Size documentSize)
        {
            var position = _windowPositioner.GetMessageAreaPosition(documentSize);

            Width = documentSize.Width;
            Height = documentSize.Height;

            Top = position.Y;
            Left = position.X;
        }

        /// <summary>
        /// Only raises CloseRequested; nothing in this class closes a window. Overrides can run
        /// extra steps before calling this.
        /// </summary>
        protected virtual void RequestClose()
        {
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }
    }
}
