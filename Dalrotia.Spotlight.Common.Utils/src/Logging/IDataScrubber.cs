/*
 * Internal contract taking a message or log entry string and returning a scrubbed string.
 */
namespace Dalrotia.Spotlight.Common.Utils.Logging
{
    internal interface IDataScrubber
    {
        string ScrubMessage(string message);

        string ScrubLogEntry(string logEntry);
    }
}
