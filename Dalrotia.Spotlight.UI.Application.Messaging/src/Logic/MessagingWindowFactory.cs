/*
 * Chooses which window factory builds the view for an in-product message, based on its content
 * source. BuiltIn and Ncp have dedicated factories and every other source is treated as web
 * content, which matches the branch in MessagingLogic that asks for a URL for those messages; each
 * factory returns a Maybe, so a source may also yield no window.
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Notifications;

namespace Dalrotia.Spotlight.UI.Application.Messaging.Logic
{
    internal sealed class MessagingWindowFactory : Interfaces.IMessagingWindowFactory
    {
        private readonly BuiltinContentWindowFactory _builtinContentWindowFactory;
        private readonly WebContentWindowFactory _webContentWindowFactory;
        private readonly NcpWindowFactory _ncpWindowFactory;

        public MessagingWindowFactory(
            BuiltinContentWindowFactory builtinContentWindowFactory,
            WebContentWindowFactory webContentWindowFactory,
            NcpWindowFactory ncpWindowFactory)
        {
            _builtinContentWindowFactory = builtinContentWindowFactory;
            _webContentWindowFactory = webContentWindowFactory;
            _ncpWindowFactory = ncpWindowFactory;
        }

        public Maybe<IMessageView> Create(InProductMessage message)
        {
            switch (message.ContentSource)
            {
                case ContentSource.BuiltIn:
                    return _builtinContentWindowFactory.Create(message);
                case ContentSource.Ncp:
                    return _ncpWindowFactory.Create(message);
                // Any ContentSource other than BuiltIn or Ncp ends up here.
                default:
                    return _webContentWindowFactory.Create(message);
            }
        }
    }
}
