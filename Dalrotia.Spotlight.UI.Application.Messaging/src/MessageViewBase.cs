/*
 * Base window for message views. It connects each view model's close and minimize requests to the
 * window and lets the view model gate or veto closing. It also ignores any attempt to show the
 * window again once it has closed. Event handlers move from the old to the new data context on
 * each change and are removed when the window closes.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Dalrotia.Spotlight.UI.Application.Messaging.Interfaces;
using Dalrotia.Spotlight.UI.Application.Messaging.ViewModels;

namespace Dalrotia.Spotlight.UI.Application.Messaging;

public class MessageViewBase : Window, IMessageView
{
    /// <summary>
    /// Defaults to false. When true, closing is held back unless the close is forced or the view
    /// model reports that its close call-to-action was used.
    /// </summary>
    public static readonly DependencyProperty IsNonClosingProperty = DependencyProperty.Register(nameof(IsNonClosing), typeof(bool), typeof(MessageViewBase), new PropertyMetadata(false));

    public MessageViewBase()
    {
        DataContextChanged += OnDataContextChanged;
    }

    /// <summary>
    /// Each interface is checked on its own, so a view model implementing both gets both hooks, and
    /// a replaced view model stops driving this window.
    /// </summary>
    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (e.NewValue is IMessagingViewModel messagingViewModelNew)
        {
            messagingViewModelNew.CloseRequested += OnCloseRequested;
        }
        if (e.OldValue is IMessagingViewModel messagingViewModelOld)
        {
            messagingViewModelOld.CloseRequested -= OnCloseRequested;
        }
        if (e.NewValue is IMinimizable minimizableNew)
        {
            minimizableNew.MinimizeRequested += OnMinimizeRequested;
        }
        if (e.OldValue is IMinimizable minimizableOld)
        {
            minimizableOld.MinimizeRequested -= OnMinimizeRequested;
        }
    }

    private void OnCloseRequested(object sender, EventArgs e)
    {
        // Dispatcher.Invoke runs the close on the window's thread, so view models may raise the
        // request from any thread.
        Dispatcher.Invoke(Close);
    }

    private void OnMinimizeRequested(object sender, EventArgs e)
    {
        Dispatcher.Invoke(() => WindowState = WindowState.Minimized);
    }

    public bool IsNonClosing
    {
        get => (bool) GetValue(IsNonClosingProperty);
        set => SetValue(IsNonClosingProperty, value);
    }

    private bool IsClosed { get; set; }

    void IMessageView.Show()
    {
        // WPF throws when Show is called on a closed window, so the call is ignored instead.
        if (IsClosed)
        {
            return;
        }
        Show();
    }

    protected override void OnClosing(CancelEventArgs e)
    {
        if (IsNonClosing)
        {
            if (DataContext is IOnlyCtaClosable closable)
            {
                if (!closable.IsCloseForced)
                {
                    // Cancels unless the close CTA was used. The window state is reset to Normal
                    // either way, which undoes a minimize.
                    e.Cancel = !closable.CloseCtaUsed;
                    WindowState = WindowState.Normal;
                }
            }
        }

        if (DataContext is IClosingAware closingAware)
        {
            // This check can only add a cancel, never clear one set above.
            if (closingAware.OnClosing() == CloseInterceptionResult.Cancel)
            {
                e.Cancel = true;
            }
        }
        base.OnClosing(e);
    }

    protected override void OnClosed(EventArgs e)
    {
        if (DataContext is IClosedAware closedAware)
        {
            closedAware.OnClosed();
        }

        if (DataContext is IMessagingViewModel messagingViewModel)
        {
            messagingViewModel.CloseRequested -= OnCloseRequested;
        }
        if (DataContext is IMinimizable minimizable)
        {
            minimizable.MinimizeRequested -= OnMinimizeRequested;
        }

        base.OnClosed(e);
        // Set after base handling so later IMessageView.Show calls do nothing.
        IsClosed = true;
    }

    void IMessageView.Close()
    {
        Close();
    }

    System.Windows.Threading.Dispatcher IMessageView.Dispatcher => Dispatcher;

    object IMessageView.DataContext
    {
        get => DataContext;
        set => DataContext = value;
    }
}
