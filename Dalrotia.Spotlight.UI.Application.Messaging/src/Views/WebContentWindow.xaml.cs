/*
 * Hosts web message content. The constructor stores the task bar hider, loads the XAML and sets
 * the view model as data context. When the Loaded handler runs, it asks the hider to keep this
 * window out of Alt+Tab.
 */
using System.Windows.Threading;
using Dalrotia.Spotlight.UI.Application.Messaging.Interfaces;
using System.Windows;
using System.Windows.Interop;
using Dalrotia.Common.Messaging.Interfaces;
using Dalrotia.Common.Messaging.Requests;

namespace Dalrotia.Spotlight.UI.Application.Messaging.Views
{
    /// <summary>
	/// Interaction logic for WebContentView.xaml
	/// </summary>
	public partial class WebContentView : MessageViewBase
    {
        private readonly ITaskBarHider _taskBarHider;

        public WebContentView(IWebContentViewModel messagingViewModel, ITaskBarHider taskBarHider)
        {
            // The hider is stored before InitializeComponent, so it is already set when any
            // handler attached by the markup runs.
            _taskBarHider = taskBarHider;
            InitializeComponent();
            DataContext = messagingViewModel;
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            _taskBarHider.HideFromAltTab(this);
        }
    }
}
