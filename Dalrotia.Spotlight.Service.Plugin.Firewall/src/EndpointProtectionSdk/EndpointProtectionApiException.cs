/*
 * Exception raised for endpoint protection SDK failures; it carries an EpSdkError alongside the
 * text and appends that error to the message.
 */
using System;
using System.Runtime.Serialization;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;

namespace Dalrotia.Spotlight.Service.Plugin.Firewall.EndpointProtectionSdk
{
    [Serializable]
    public sealed class EndpointProtectionApiException : Exception
    {
        public EndpointProtectionApiException(string message, EpSdkError error)
            : this(message, error, null)
        {
        }

        public EndpointProtectionApiException(string message, EpSdkError error, Exception innerException)
            : base(message, innerException)
        {
            Error = error;
        }

        private EndpointProtectionApiException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public EpSdkError Error { get; }

        /// <summary>
        /// Message is the base text, a space, then Error as formatted by string.Format, so logs
        /// show both the text and the error.
        /// </summary>
        public override string Message => string.Format("{0} {1}", base.Message, Error);
    }
}
