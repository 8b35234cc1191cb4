/*
 * Decides whether a WinForms HtmlDocument is acceptable message content.
 */
using System.Windows.Forms;

namespace Dalrotia.Spotlight.UI.Application.Messaging.Interfaces
{
    public interface IMessageHtmlValidator
    {
        bool IsValid(HtmlDocument document);
    }
}
