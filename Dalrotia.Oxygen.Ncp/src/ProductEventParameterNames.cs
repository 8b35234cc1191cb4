namespace Dalrotia.Oxygen.Ncp
{
    /// <summary>
    /// Parameter name constants to be used in product event.
    /// Necessary for macros expansion
    /// </summary>
    internal static class ProductEventParameterNames
    {
        /// <summary>
        /// Parameter name for the product event
        /// </summary>
        public const string EventName = "event_name";

        /// <summary>
        /// Parameter name for the event timestamp
        /// </summary>
        public const string InternalCpeSentTimestamp = "internal_cpe_sent_timestamp";
    }
}
