/*
 * Payload for the window-closing event, naming its publisher.
 */
namespace Dalrotia.Spotlight.Core.Ui.Windows
{
    public class WindowClosingEventArgs
    {
        public WindowClosingEventArgs(object publisher)
        {
            Publisher = publisher;
        }

        /// <summary>
        /// Settable by subscribers; because the args are a class instance, every handler given this
        /// object sees the same Cancel value.
        /// </summary>
        public bool Cancel { get; set; }

        public object Publisher { get; }

        public string TelemetryButtonName { get; set; }
    }
}
