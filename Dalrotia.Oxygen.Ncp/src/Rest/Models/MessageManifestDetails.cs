using System;
using System.Linq;
using Newtonsoft.Json;

namespace Dalrotia.Oxygen.Ncp.Rest.Models
{
	/// <summary>
	///  Message manifest details
	/// </summary>
	public class MessageManifestDetails
	{

		/// <summary>
		///  The status of the message manifest
		/// </summary>
		[JsonProperty("messageRequestStatus")]
		public int? MessageRequestStatus { get; set; }

		/// <summary>
		///  Details for the status of the message manifest
		/// </summary>
		[JsonProperty("messageRequestStatusDetails")]
		public string MessageRequestStatusDetails { get; set; }

		/// <summary>
		///  Unique MTS Message Id used to identify MTS broadcast messages
		/// </summary>
		[JsonProperty("messageMtsId")]
		public string MessageMtsId { get; set; }

		/// <summary>
		///  Unique identifier for this message used to determine state. This is incremented at the server with every change, so that the local device side can determined diffs (if required).
		/// </summary>
		[JsonProperty("messageId")]
		public string MessageId { get; set; }

		/// <summary>
		///  The type of message that will be evaluated, e.g. start scan notifications for Antivirus
		/// </summary>
		[JsonProperty("messageType")]
		public string MessageType { get; set; }

		/// <summary>
		///  Message severity: Critical|Major|Minor|Warning|Information
		/// </summary>
		[JsonProperty("messageSeverity")]
		public string MessageSeverity { get; set; }

		/// <summary>
		///  The message category used for grouping messages according to their priorities (categoryPriority). This is typically used by the front-end, which typically should only display a single message from within the same category.
		/// </summary>
		[JsonProperty("messageCategory")]
		public string MessageCategory { get; set; }

		/// <summary>
		///  The message category priority, where 1 is highest and higher numbers indicated lower priorities. Where messages within the same category exists, typically only the message for the category with the highest priority (the lowest number) should be displayed by the front-end.
		/// </summary>
		[JsonProperty("messageCategoryPriority")]
		public int? MessageCategoryPriority { get; set; }

		/// <summary>
		///  This is a wildcard string that indicates the effective message categories based on message extensions. This extension can be used to negate the suppression of other messages. For example, if a1 is category of a and a2 is the extended category for a1, if the two messages a1 and a2 arrive in a same request, both of them are maintained within NCP and if a2 happens to be the only one remaining in the future requests, it takes the place of a and gets displayed.
		/// </summary>
		[JsonProperty("messageSuppressCategory")]
		public string MessageSuppressCategory { get; set; }

		/// <summary>
		///  Message source: WIS|MTS
		/// </summary>
		[JsonProperty("messageSource")]
		public string MessageSource { get; set; }

		/// <summary>
		///  Timestamp when the campaign message object is to be considered usable before display completion.
		/// </summary>
		[JsonProperty("messageStartDate")]
		[JsonConverter(typeof(NcpDateTimeConverter), NcpDateTimeConverter.NcpDateTimeFormat.UTC)]
		public DateTime MessageStartDate { get; set; }

		/// <summary>
		///  Timestamp when the campaign message object should no longer be considered usable.
		/// </summary>
		[JsonProperty("messageEndDate")]
		[JsonConverter(typeof(NcpDateTimeConverter), NcpDateTimeConverter.NcpDateTimeFormat.UTC)]
		public DateTime MessageEndDate { get; set; }

		/// <summary>
		/// Holds the evaluator and bridge references for this message; it is null when the server
		/// omits "messageHandler".
		/// </summary>
		[JsonProperty("messageHandler")]
		public MessageHandler MessageHandler { get; set; }

		/// <summary>
		/// Variant and campaign message list for this message; it is null when the server omits
		/// "resources".
		/// </summary>
		[JsonProperty("resources")]
		public Resources Resources { get; set; }

		/// <summary>
		///  Converts object to Json string
		/// </summary>
		/// <returns> In the format { "messageId": "1111", "messageType": "NCP_FUNNEL_EVENT|SCAN_START|SCAN_FINISH|SCAN_ALERTS", "messageSeverity": "Critical|Major|Minor|Warning|Information", "messageCategory": "SCAN_RESULT|PURCHASE|SECURE_BROWSING|PROMO|NEWS|SPEED_UP|PRIVACY|BLOCKING|CHRONIC_ACTION|ONE_TIME_ACTION", "messageCategoryPriority": 1, "messageSuppressCategory" : ".*", "messageSource": "WIS|MTS", "messageStartDate": "2017-10-02 15:53:03 UTC", "messageEndDate": "2017-11-02 15:53:03 UTC", "messageHandler": { "evaluatorReference": { "evaluatorUrl": "/campaign/{campaign-id}/evaluators/v2/dalrotia.ncp.evaluators.js", "evaluatorName": "Evaluator", "contentType": "application/javascript", "contentLength": 167080, "contentDigest": "ce1dcf9e668485a4513ba7b6b25ca597df379f46544003877fb646c80496c8d8", "version": 4, "contentDate": 1541443861222 }, "bridgeReference": { "bridgeUrl": "/campaign/{campaign-id}/bridges/v2/DalrotiaBridge.js", "bridgeName": "DalrotiaBridge", "contentType": "application/javascript", "contentLength": 36827, "contentDigest": "e75efc29488ebb1ec8c004655b81762c34f27a0a1b2583a418d874f76b361a6d", "version": 1, "contentDate": 1541443848637 } }, "resources": { "variantId": 1111, "variantName": "Dashboard-Banner-flat|Default", "campaignMessageList": [{ "campaignMessageId": 1111, "campaignMessageClientLanguage": "en-US", "campaignMessageLanguage": "en-US", "campaignMessageTitle": "For Non-Subscribed Users", "campaignMessageMode": "MESSAGE", "campaignMessageDefault": true, "campaignMessageMaxFireCount": 1, "campaignMessageType": "SUBSCRIPTION_ALERT", "campaignMessageSeverity": "Critical|Major|Minor|Warning|Information", "campaignMessageSchedule": "ALWAYS", "campaignMessageDependency": { "url": "/campaign/{campaign-id}/campaignMessage/{campaignMessageId}/1.zip", "contentType": "application/zip", "contentLength": 9200, "contentDigest": "sha256Sum", "version": 1, "contentDate": 1512397285706 }, "campaignMessageRules": [{ "createTimestamp": 1512397285708, "functionExpression": "function(DalrotiaUser){ return !(DalrotiaUser.status == \"SUBSCRIBED\" || DalrotiaUser.status == \"FREE\"); }", "functionName": "allowMessageDisplay" }] }] } }</returns>
		public override string ToString()
		{
			// The start and end dates go through NcpDateTimeConverter, so they are written as
			// "yyyy-MM-dd HH:mm:ss UTC" strings, for example "2017-10-02 15:53:03 UTC", rather
			// than ISO 8601.
			return JsonConvert.SerializeObject(this);
		}
	}
}
