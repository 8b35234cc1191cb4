/*
 * Supplies emulated in-product messages from a command-line argument of the form Messages=<json>,
 * deserialized into an EmulatedInProductMessage array. The notifications setting is checked on
 * every read of Messages, so turning command-line triggers off hides the messages at once. Parsing
 * is deferred through a Lazy and therefore runs at most once, on the first read made while the
 * setting allows it. A JSON failure is logged instead of thrown.
 */
using System;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Notifications;
using Dalrotia.Functional;
using DryIocAttributes;
using Newtonsoft.Json;
using Serilog;

namespace Dalrotia.Spotlight.UI.Application.Messaging.CommandLine
{
    [ExportEx(typeof(ICommandLineArgs))]
    public class CommandLineArgs : ICommandLineArgs
    {
        private readonly IEnvironment _environment;
        private readonly INotificationsSettings _notificationsSettings;
        private readonly Lazy<Maybe<EmulatedInProductMessage[]>> _messages;
        private readonly ILogger _logger = LoggerFactory.GetLogger<CommandLineArgs>();

        public CommandLineArgs(IEnvironment environment, INotificationsSettings notificationsSettings)
        {
            _environment = environment;
            _notificationsSettings = notificationsSettings;

            // Lazy<T> built from a factory delegate is thread-safe by default, so LoadMessages
            // runs once even with concurrent readers and its result is cached.
            _messages = new Lazy<Maybe<EmulatedInProductMessage[]>>(LoadMessages);
        }

        public Maybe<EmulatedInProductMessage[]> Messages
        {
            get
            {
                // The gate sits in front of the cache: while triggers are disallowed, None is
                // returned and the argument is never parsed.
                if(!_notificationsSettings.AllowCommandLineTriggers)
                    return Maybe.None;
                
                return _messages.Value;
            }
        }

        private Maybe<EmulatedInProductMessage[]> LoadMessages()
        {
            return GetMessagesArgument()
                .Select(DeserializeMessages);
        }

        private EmulatedInProductMessage[] DeserializeMessages(string messages)
        {
            // Any exception thrown while parsing, such as malformed JSON, is caught; the raw
            // argument string is logged and null is handed back to Select.
            try { return JsonConvert.DeserializeObject<EmulatedInProductMessage[]>(messages); }
            catch (Exception e)
            {
                _logger.Error(e, "Could not deserialize messages from string: {Messages}", messages);
                return null;
            }
        }

        private Maybe<string> GetMessagesArgument()
        {
            // A null argument list counts as empty. Leading '/' and '-' are stripped before
            // matching, so "/Messages=" and "--Messages=" are both accepted; the prefix match is
            // case-sensitive and only the first matching argument is used.
            string messagesArgument = (_environment.GetCommandLineArgs() ?? Array.Empty<string>())
                .Select(arg => arg.TrimStart('/', '-'))
                .FirstOrDefault(arg => arg.StartsWith("Messages="));

            // FirstOrDefault yields null when no argument matches, which leads to None. Example:
            // --Messages='[{...}]' is trimmed to Messages='[{...}]', the prefix is removed, and
            // the surrounding quotes are trimmed, leaving [{...}].
            if (!string.IsNullOrEmpty(messagesArgument))
                return messagesArgument
                    .Remove(0, "Messages=".Length)
                    .Trim('\'', '"');

            return Maybe.None;
        }
    }
}
