using System.Windows.Forms;

namespace Dalrotia.Spotlight.UI.Common.Web
{
    /// <summary>
    /// The document a page finished loading with: the Windows Forms browser's HTML document, or
    /// none where the browser (WebView2) hands out no document object.
    /// </summary>
    public sealed class WebDocument : IWebDocument
    {
        public WebDocument()
        {
        }

        public WebDocument(HtmlDocument? document)
        {
            Document = document;
        }

        public bool HasDocument => Document != null;

        public HtmlDocument? Document { get; }
    }
}
