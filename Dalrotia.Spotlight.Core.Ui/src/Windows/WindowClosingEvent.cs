/*
 * Prism event-aggregator event that carries WindowClosingEventArgs to its subscribers.
 */
using Prism.Events;

namespace Dalrotia.Spotlight.Core.Ui.Windows
{
    public class WindowClosingEvent : PubSubEvent<WindowClosingEventArgs>
    {       
    }
}
