/*
 * Shows dialog content in an owned modal window that is its own data context, so markup binds to
 * the message box host and the logo flag. SetContent places the content, may fix the window size
 * and sets logo visibility. Show queues ShowDialog, and the close paths go through CloseModal,
 * which shuts the popup and notifies the content's view model first. A hook installed once the
 * source is initialized answers one window message itself.
 */
namespace Dalrotia.Spotlight.UI.Views
{
    using System;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Controls;
    using Dalrotia.Spotlight.Core.Ui.Svg;
    using Dalrotia.Spotlight.UI.Common.Interfaces;
    using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.SmartScan.ModalDialogs;
    using DryIocAttributes;
    using Prism.Mvvm;

    /// <summary>
    /// Interaction logic for ModalWindow.xaml
    /// </summary>
    [ExportEx(typeof(IModalWindow))]
    [TransientReuse]
    public sealed partial class ModalWindow : WindowBase, IModalWindow, IMessageBoxHost
    {
        /// <summary>
        /// Added to the requested content width: a width of 400 gives a min, max and actual width
        /// of 470, while height is used unchanged.
        /// </summary>
        private const int ContainerWidthOffset = 70;

        [DllImport("user32")]
        public static extern IntPtr DefWindowProc([In] IntPtr hwnd, [In] int msg, [In] IntPtr wParam, [In] IntPtr lParam);

        private Lazy<MessageBoxHostViewModel> _messageBoxHost = new Lazy<MessageBoxHostViewModel>(() => new MessageBoxHostViewModel());

        public ModalWindow()
        {
            // Owner is set before the markup loads; it is null when there is no current
            // application or main window.
            Owner = Application.Current?.MainWindow;
            DataContext = this;
            this.InitializeComponent();
        }

        public IMessageBoxHost MessageBoxHost => this._messageBoxHost.Value;

        public bool IsMessageDialogPopupOpen
        {
            get => this.MessageBoxHost.IsMessageDialogPopupOpen;
            set => this.MessageBoxHost.IsMessageDialogPopupOpen = value;
        }

        event EventHandler IModalWindow.Closed
        {
            add => Closed += value;
            remove => Closed -= value;
        }

        public object MessageDialogPopupContext
        {
            get => this.MessageBoxHost.MessageDialogPopupContext;
            set => this.MessageBoxHost.MessageDialogPopupContext = value;
        }

        public void SetContent(object content, double height = 0, double width = 0)
        {
            ContentArea.Content = content;
            // Size is fixed only when both dimensions are positive; otherwise the window keeps its
            // current size and resize mode.
            if (height > 0 && width > 0)
            {
                MinHeight = MaxHeight = height;
                Height = height;
                MinWidth = MaxWidth = width + ContainerWidthOffset;
                Width = width + ContainerWidthOffset;
                ResizeMode = ResizeMode.NoResize;
            }

            // The logo shows only for non-null content whose type, or a base type, carries either
            // no DialogConfigurationAttribute or one with LogoVisibility.Visible; Single expects
            // at most one such attribute.
            this._messageBoxHost.Value.IsWindowLogoVisible = content == null ? false : content.GetType()
                    .GetCustomAttributes(typeof(DialogConfigurationAttribute), true)
                    .Cast<DialogConfigurationAttribute>().Select(a => a.LogoVisibility)
                    .DefaultIfEmpty(LogoVisibility.Visible).Single() == LogoVisibility.Visible;
        }

        /// <summary>
        /// BeginInvoke queues the modal loop, so the caller returns at once instead of blocking
        /// until the dialog closes.
        /// </summary>
        void IModalWindow.Show() => this.Dispatcher.BeginInvoke(new Action(() => this.ShowDialog()));

        void IModalWindow.Close() => this.CloseModal();

        public override void OnApplyTemplate()
        {
            // The window handle exists only once the source is initialized, so the hook is added
            // then; a zero handle is skipped.
            SourceInitialized += (sender, args) =>
            {
                var hwnd = new System.Windows.Interop.WindowInteropHelper(this).Handle;
                if (hwnd.ToInt32() != 0)
                {
                    System.Windows.Interop.HwndSource.FromHwnd(hwnd)
                        ?.AddHook(WindowProc);
                }
            };
            base.OnApplyTemplate();
        }

        /// <summary>
        /// Hooks the title area to the base class's drag and double-click restore handlers.
        /// </summary>
        protected override void AttachMouseEvents()
        {
            TitleArea.MouseLeftButtonDown += this.TitleAreaOnMouseLeftButtonDown;
            TitleArea.MouseLeftButtonUp += this.TitleAreaOnMouseLeftButtonUp;
            TitleArea.MouseMove += this.TitleAreaOnMouseMove;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.CloseModal();
        }

        /// <summary>
        /// The popup is closed and the content's view model is told to shut down before the window
        /// closes; content that is not a UserControl with an IViewModelEvents data context just
        /// closes.
        /// </summary>
        private void CloseModal()
        {
            var modalWindowViewModel = this.MessageBoxHost;
            modalWindowViewModel.IsMessageDialogPopupOpen = false;
            if (this.ContentArea.Content is UserControl content && content.DataContext is IViewModelEvents viewModelWithShutdownLogic)
            {
                viewModelWithShutdownLogic.OnShutdown();
            }

            this.Close();
        }

        private IntPtr WindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // For message 0x0086 the default window procedure is called with wParam 1 and lParam
            // -1 instead of the received values, and handled is set so WPF does no more with it;
            // any other message returns zero unhandled.
            if (msg == 0x0086)
            {
                var ret = DefWindowProc(hwnd, 0x0086, new IntPtr(1), new IntPtr(-1));
                handled = true;
                return ret;
            }

            return IntPtr.Zero;
        }

        private class MessageBoxHostViewModel : BindableBase, IMessageBoxHost
        {
            private bool _isOpen;
            private object _context;
            private bool _isWindowLogoVisible;

            public bool IsMessageDialogPopupOpen
            {
                get => _isOpen;
                set
                {
                    // SetProperty notifies only on a real change, while the IsEnabled notice is
                    // raised on every assignment.
                    SetProperty(ref this._isOpen, value);
                    this.RaisePropertyChanged("IsEnabled");
                }
            }

            public object MessageDialogPopupContext
            {
                get => this._context;
                set => SetProperty(ref _context, value);
            }

            public bool IsWindowLogoVisible
            {
                get => this._isWindowLogoVisible;
                set
                {
                    SetProperty(ref this._isWindowLogoVisible, value);
                    // An unconditional second notice follows, so listeners hear of each assignment
                    // even when the value is unchanged.
                    this.RaisePropertyChanged("IsWindowLogoVisible");
                }
            }
        }
    }
}
