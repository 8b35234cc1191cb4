/*
 * Writes single-line status messages to standard output, either a fixed ProcessFound marker or
 * text prefixed with 'Error: '. Line breaks inside a message become a literal backslash-n, so each
 * message takes exactly one output line. Every message sent is also logged at debug level.
 */
using System;
using System.Text.RegularExpressions;

namespace Dalrotia.Spotlight.Common.UpdateTracker.Utils
{
    internal class StandardOutputMessenger
    {
        private const string ProcessFoundMessage = "ProcessFound";
        private const string ErrorMessagePrefix = "Error";

        /// <summary>
        /// Static, so every instance shares one lock around console writes.
        /// </summary>
        private static readonly object StandardOutputLocker = new object();

        private readonly Logger _logger;
        private readonly Regex _newLineRegex = new Regex("\\r\\n?|\\n"); // needed because message could contain \n or \r\n or \r

        public StandardOutputMessenger(Logger logger)
        {
            _logger = logger;
        }

        public void ReportProcessFound()
        {
            Send(ProcessFoundMessage);
        }

        public void ReportError(string message)
        {
            Send(ErrorMessagePrefix + ": " + message);
        }

        private void Send(string message)
        {
            message = _newLineRegex.Replace(message, @"\n");

            lock (StandardOutputLocker)
            {
                Console.WriteLine(message);
            }

            _logger.Debug("Successfully sent message: " + message);
        }
    }
}
