/*
 * Converts DefaultMessage objects to serialized envelope strings and back. CreatePayload wraps and
 * serializes a message. CreateResponse turns a reply string into the expected response type and
 * maps empty input, wrong types and deserialize errors onto response codes. ResponseTypeMismatch
 * is raised whenever a deserialized reply is not of the requested type.
 */
using System;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Communication.PipeRpc.Messaging;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Serilog;

namespace Dalrotia.Spotlight.Common.Communication.PipeRpc
{
    public static class ContractExtensions
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(typeof(ContractExtensions), Component.Communication);

        public static event EventHandler ResponseTypeMismatch;

        /// <summary>
        /// On a serialization failure the exception's text is returned in place of an envelope.
        /// </summary>
        public static string CreatePayload(this DefaultMessage message)
        {
            try
            {
                var envelope = new MessageEnvelope { Message = message };
                return envelope.Serialize();
            }
            catch (Exception e)
            {
                Logger.Error(e, "Failed to create payload");
                return e.ToString();
            }
        }

        /// <summary>
        /// Example: a caller expecting a derived response gets a reply that is a plain
        /// DefaultResponse with TimeOut. The event fires, neither branch matches, and UnknownError
        /// is returned. Only UnknownError and ConnectionFailed are carried over from a mismatched
        /// DefaultResponse.
        /// </summary>
        public static T CreateResponse<T>(this string message) where T : DefaultResponse, new()
        {
            if (string.IsNullOrEmpty(message))
            {
                Logger.Warning("CreateResponse null/empty payload data <{FullName}>", typeof(T).FullName);
                return new T { Response = EResponse.ConnectionFailed };
            }

            try
            {
                // This is a little more cumbersome than expected because upon deserialization, boxed derived types are returned as base types,
                // making simple it not possible to distinguish T-instances from other DefaultResponse-deriving instances (e.g GeneralErrorResponse)

                var request = MessageEnvelope.Deserialize(message).Message;
                if (request is T t)
                {
                    return t;
                }
                // Raised with a null sender, since the class is static, before the mismatched
                // reply is examined further.
                ResponseTypeMismatch?.Invoke(null, EventArgs.Empty);
                if (request is UnhandledExceptionResponse unhandledExceptionResponse)
                {
                    Logger.Error("Unhandled exception in host method execution: {Message}", unhandledExceptionResponse.Message);
                    return new T { Response = EResponse.UnknownError };
                }
                if (request is DefaultResponse defaultResponse)
                {
                    switch (defaultResponse.Response)
                    {
                        case EResponse.UnknownError:
                            Logger.Error("Response type mismatch (Client/Server version?): {Message}", message);
                            return new T { Response = defaultResponse.Response };
                        case EResponse.ConnectionFailed:
                            Logger.Warning("Response type mismatch (Connection error): {Message}", message);
                            return new T { Response = defaultResponse.Response };
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "CreateResponse Deserialize error <{FullName}>: {Xml}", typeof(T).FullName, message);
            }

            return new T { Response = EResponse.UnknownError };
        }
    }
}
