/*
 * Enumerations shared inside the messaging layer for message kinds, parse failures and async
 * operation errors.
 */
using Dalrotia.Spotlight.Common.Interface.Response;

namespace Dalrotia.Spotlight.Common.Communication.PipeRpc.Messaging
{
    internal enum MessageType { Unknown, Handshake, Event, Command }
    internal enum ParseError { MessageIsEmpty, InvalidFormat, ContentLengthMismatch }
    internal enum AsyncOperationError { GenericError, Timeout, Cancelled }
}
