/*
 * Holds one message record as flat properties that serve two serializers: LiteDB, which uses
 * MessageId as the document id, and Newtonsoft.Json, which reads and writes the camelCase names in
 * the JsonProperty attributes. LiteDB does not read JsonProperty, so stored document fields follow
 * the C# property names, while JSON follows the attribute strings. Renaming a property therefore
 * changes the database field but not the JSON, and editing an attribute string changes the JSON
 * but not the database. ToString gives the JSON form, and KnownSubjects groups string constants
 * for subjects.
 */
namespace Dalrotia.Oxygen.Ncp.Db
{
    using LiteDB;
    using Newtonsoft.Json;

    public class MCRecordData
    {
        /// <summary>
        /// BsonId makes this the LiteDB _id, so it must be unique within whichever collection holds
        /// these records; a document with an existing id is the same record.
        /// </summary>
        [BsonId]
        [JsonProperty("messageId")]
        public string MessageId { get; set; }

        [JsonProperty("messageViewableState")]
        public bool MessageViewableState { get; set; }

        [JsonProperty("messageEnabledState")]
        public bool MessageEnabledState { get; set; }

        [JsonProperty("messagePurgeableState")]
        public bool MessagePurgeableState { get; set; }

        [JsonProperty("messageAlertEnabledState")]
        public bool MessageAlertEnabledState { get; set; }

        /// <summary>
        /// The JSON key says "Notification" while the property says "Notify"; anything that looks
        /// the value up by name needs to know which of the two serializers it is dealing with.
        /// </summary>
        [JsonProperty("messageNotificationEnabledState")]
        public bool MessageNotifyEnabledState { get; set; }

        [JsonProperty("messageEvaluatorName")]
        public string MessageEvaluatorName { get; set; }

        /// <summary>
        /// Both version fields are int, while MessageVersion further down is a string, so the three
        /// cannot be compared without converting.
        /// </summary>
        [JsonProperty("messageEvaluatorVersion")]
        public int MessageEvaluatorVersion { get; set; }

        [JsonProperty("messageSubject")]
        public string MessageSubject { get; set; }

        [JsonProperty("messageManifest")]
        public string MessageManifest { get; set; }

        [JsonProperty("messageContentVersion")]
        public int MessageContentVersion { get; set; }

        [JsonProperty("messageState")]
        public string MessageState { get; set; }

        [JsonProperty("messageMetadata")]
        public string MessageMetadata { get; set; }

        [JsonProperty("messageMode")]
        public string MessageMode { get; set; }

        [JsonProperty("messageCampaignId")]
        public string MessageCampaignId { get; set; }

        /// <summary>
        /// Run number, PSN and every content field except MessageContentVersion are strings even
        /// where they look numeric, such as MessageContentLength, so parse them before doing
        /// arithmetic.
        /// </summary>
        [JsonProperty("messageRunNumber")]
        public string MessageRunNumber { get; set; }

        [JsonProperty("messagePSN")]
        public string MessagePSN { get; set; }

        [JsonProperty("messageCampaignMode")]
        public string MessageCampaignMode { get; set; }

        [JsonProperty("messageVersion")]
        public string MessageVersion { get; set; }

        [JsonProperty("messageVariant")]
        public string MessageVariant { get; set; }

        [JsonProperty("messageContentId")]
        public string MessageContentId { get; set; }

        [JsonProperty("messageContentLocation")]
        public string MessageContentLocation { get; set; }

        [JsonProperty("messageContentLength")]
        public string MessageContentLength { get; set; }

        [JsonProperty("messageContentDigest")]
        public string MessageContentDigest { get; set; }

        [JsonProperty("messageContentType")]
        public string MessageContentType { get; set; }

        [JsonProperty("messageSource")]
        public string MessageSource { get; set; }

        [JsonProperty("messageUniqueConstraint")]
        public string MessageUniqueConstraint { get; set; }

        [JsonProperty("messageInboxOwner")]
        public string MessageInboxOwner { get; set; }

        [JsonProperty("messageInboxType")]
        public string MessageInboxType { get; set; }

        [JsonProperty("messageType")]
        public string MessageType { get; set; }

        [JsonProperty("messageSeverity")]
        public string MessageSeverity { get; set; }

        [JsonProperty("messageCategory")]
        public string MessageCategory { get; set; }

        [JsonProperty("messageCategoryPriority")]
        public int MessageCategoryPriority { get; set; }

        /// <summary>
        /// Each of these four lists is held in one string property and not in a collection, so
        /// callers split and join the entries themselves.
        /// </summary>
        [JsonProperty("messageSuppressCategoryList")]
        public string MessageSuppressCategoryList { get; set; }

        [JsonProperty("messageSuppressCampaignList")]
        public string MessageSuppressCampaignList { get; set; }

        [JsonProperty("messageDeleteCategoryList")]
        public string MessageDeleteCategoryList { get; set; }

        [JsonProperty("messageDeleteCampaignList")]
        public string MessageDeleteCampaignList { get; set; }

        [JsonProperty("messageSuppressedBy")]
        public string MessageSuppressedBy { get; set; }

        [JsonProperty("messageProductSpecific")]
        public bool MessageProductSpecific { get; set; }

        [JsonProperty("messageApplication")]
        public string MessageApplication { get; set; }

        [JsonProperty("messagePrivate")]
        public bool MessagePrivate { get; set; }

        /// <summary>
        /// The four timestamps are long values; each JSON key is spelled "Timestamp" while each
        /// property is spelled "TimeStamp".
        /// </summary>
        [JsonProperty("messageExpirationTimestamp")]
        public long MessageExpirationTimeStamp { get; set; }

        [JsonProperty("messageDisplayTimestamp")]
        public long MessageDisplayTimeStamp { get; set; }

        [JsonProperty("messageCreateTimestamp")]
        public long MessageCreateTimeStamp { get; set; }

        [JsonProperty("messageUpdateTimestamp")]
        public long MessageUpdateTimeStamp { get; set; }

        [JsonProperty("messageBody")]
        public string MessageBody { get; set; }

        [JsonProperty("messageMTSType")]
        public string MessageMTSType { get; set; }

        /// <summary>
        /// Start and end dates are strings, but MessageScheduleStartDate below is a long, so the
        /// two kinds of start value are not interchangeable without conversion.
        /// </summary>
        [JsonProperty("messageStartDate")]
        public string MessageStartDate { get; set; }

        [JsonProperty("messageEndDate")]
        public string MessageEndDate { get; set; }

        [JsonProperty("messageOriginalSchedule")]
        public string MessageOriginalSchedule { get; set; }

        [JsonProperty("messageScheduleStartDate")]
        public long MessageScheduleStartDate { get; set; }

        [JsonProperty("messageScheduleFrequency")]
        public string MessageScheduleFrequency { get; set; }

        [JsonProperty("messageScheduleMaxFireCount")]
        public int MessageScheduleMaxFireCount { get; set; }

        [JsonProperty("messageHonorDevicePreferences")]
        public bool MessageHonorDevicePreferences { get; set; }

        [JsonProperty("messageProperties")]
        public string MessageProperties { get; set; }

        [JsonProperty("messageLocalUpdateTimestamp")]
        public long MessageLocalUpdateTimeStamp { get; set; }

        [JsonProperty("messageExecutionStatus")]
        public bool MessageExecutionStatus { get; set; }

        /// <summary>
        /// Serializes the whole record under its JSON names, for example
        /// {"messageId":…,"messageBody":…}, so log output includes the body and every other field.
        /// </summary>
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
        /// <summary>
        /// Each constant's value is the same text as its name; because the class is nested, code
        /// refers to it as MCRecordData.KnownSubjects.
        /// </summary>
        public class KnownSubjects
        {
            public const string MainUiOverlay = "MainUiOverlay";
            public const string DashboardBanner = "DashboardBanner";
        }
    }
}
