namespace Dalrotia.Spotlight.Common.Interface.Events
{
    /// <summary>
    /// Event data that is a single value.
    /// </summary>
    public class EventArgs<T> : System.EventArgs
    {
        public EventArgs(T value)
        {
            Value = value;
        }

        public T Value { get; }
    }
}
