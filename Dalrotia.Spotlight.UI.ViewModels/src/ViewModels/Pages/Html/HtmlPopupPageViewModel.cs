using System.Windows.Input;
using Dalrotia.Spotlight.UI.Common;
using Dalrotia.Spotlight.UI.Common.EventArgs;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Common.Navigation;
using DryIocAttributes;
using Prism.Commands;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Html;

/// <summary>
/// View model for HtmlPopupPage.xaml.
/// </summary>
[ExportEx(typeof(IHtmlPopupPageViewModel))]
public class HtmlPopupPageViewModel : HtmlViewModelBase, IHtmlPopupPageViewModel
{
    /// <summary>
    /// Initializes a new instance of the <see cref="HtmlPopupPageViewModel" /> class.
    /// </summary>
    /// <param name="connectionMonitor">The connection monitor.</param>
    /// <param name="viewResolver">Dependency to register ViewModels.</param>
    public HtmlPopupPageViewModel(IInternetConnectionFeed connectionMonitor, IViewResolver viewResolver, IMessageBox messageBox) : base(connectionMonitor, viewResolver)
    {
        // Closing the message box with Ok is the only thing this command does.
        OkCommand = new DelegateCommand(() => messageBox.Close(ModalDialogResult.Ok, false));
    }

    /// <summary>
    /// Gets the OK command.
    /// </summary>
    /// <value>
    /// The OK command.
    /// </value>
    public override ICommand OkCommand { get; }

    /// <inheritdoc />
    protected override void OnCloseHtmlView(object sender, CloseHtmlViewEventArgs args)
    {
        // Closing from the page script is treated as pressing OK, so the dialog closes with an Ok
        // result before the base marks the content as not rendered.
        OkCommand.Execute(this);

        base.OnCloseHtmlView(sender, args);
    }
}
