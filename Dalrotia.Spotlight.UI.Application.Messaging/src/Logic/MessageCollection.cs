/*
 * Read-only snapshot of in-product messages; ToList copies the input once, so later changes to the
 * source sequence do not affect the collection.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Dalrotia.Common.Guards;
using Dalrotia.Spotlight.Common.Interface.Notifications;

namespace Dalrotia.Spotlight.UI.Application.Messaging.Logic
{
    public class MessageCollection : ReadOnlyCollection<InProductMessage>
    {
        public MessageCollection(IEnumerable<InProductMessage> messages)
            : base(Guard.NotNull(messages, nameof(messages)).ToList())
        {
        }
    }
}
