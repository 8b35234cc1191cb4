/*
 * Window code-behind that takes the built-in content view model and uses it as its data context.
 */
using System.Windows;
using Dalrotia.Spotlight.UI.Application.Messaging.Interfaces;

namespace Dalrotia.Spotlight.UI.Application.Messaging;

public partial class MessageView
{
    public MessageView(IBuiltinContentViewModel viewModel)
    {
        InitializeComponent();

        DataContext = viewModel;
    }
}
