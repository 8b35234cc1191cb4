using System;
using System.Collections.Generic;
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Common.Web;
using Dalrotia.Spotlight.UI.Common.Url;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Html
{
    /// <summary>
    /// Builds the handler of an embedded page's browser events.
    /// </summary>
    public interface IHtmlEventsHandlerBuilder
    {
        IHtmlEventsHandlerBuilder WithAllowedUrls(IEnumerable<string> allowedUrls);
        IHtmlEventsHandlerBuilder WithDocumentComplete(Action<string, IWebDocument> onDocumentComplete);
        IHtmlEventsHandlerBuilder WithNavigateError(Action<Uri, int> onNavigateError);
        IHtmlEventsHandlerBuilder WithNavigated(Action<Uri> onNavigated);
        IHtmlEventsHandler Build();
    }

    /// <summary>
    /// The popup that shows a web page in a dialog.
    /// </summary>
    public interface IHtmlPopupPageViewModel : IViewModel
    {
        void SetupUrl(IUrlDetails urlDetails);
    }
}
