/*
 * Result codes a product event request can return, numbered from 0 for OK through 31, with Ok as a
 * second name for 0.
 */
namespace Dalrotia.Oxygen.Ncp.Rest.Models
{
    public enum ProductEventResponseStatus
    {
        OK = 0,
        /// <summary>
        /// Codes 1 to 11 cover authorization and the user agent header.
        /// </summary>
        AuthHeaderMalformed = 1,
        AuthHeaderMissing = 2,
        AuthInvalidToken = 3,
        AuthExpiredToken = 4,
        AuthMissingPsn = 5,
        AuthBearerPsnMismatch = 6,
        AuthFailed = 7,
        AuthNotAttempted = 8,
        AuthSymcUserAgentMissing = 9,
        AuthSymcUserAgentMalformed = 10,
        AuthSymcUserAgentNotSupported = 11,
        /// <summary>
        /// Codes 12 to 16, together with 22, 27, 28 and 31, concern the event itself and its
        /// publishing.
        /// </summary>
        EventNameMissing = 12,
        EventPayloadTooLarge = 13,
        EventPayloadMalformed = 14,
        EventMissingPsn = 15,
        PublisherUnableToPublish = 16,
        /// <summary>
        /// Codes 17 to 19 concern context items, and 23 to 26 cover the init product class map.
        /// </summary>
        ContextItemAlreadySet = 17,
        ContextItemNotFound = 18,
        ContextItemWrongType = 19,
        RequestBodyMissing = 20,
        UnknownException = 21,
        EventPayloadMustBeObject = 22,
        InitProductClassMapMalformed = 23,
        InitProductClassMapNotFound = 24,
        InitProductClassmapValueNotString = 25,
        InitProductClassMapValueNotSupported = 26,
        EventMissingMid = 27,
        MultipleEventsNotSupported = 28,
        PublisherJsonError = 29,
        InvalidProductClass = 30,
        EventMissingSource = 31,
        /// <summary>
        /// The service host's name for OK.
        /// </summary>
        Ok = OK
    }
}
