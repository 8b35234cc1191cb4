/*
 * Extends ExecutedHtmlEventArgs with a settable InProductMessage, so handlers know which message
 * the executed action belongs to.
 */
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.UI.ViewModels.Helper;

namespace Dalrotia.Spotlight.UI.Application.Messaging.Arguments
{
    public class InProductMessageActionExecutedEventArgs : ExecutedHtmlEventArgs
    {
        public InProductMessage Message { get; set; }
    }
}
