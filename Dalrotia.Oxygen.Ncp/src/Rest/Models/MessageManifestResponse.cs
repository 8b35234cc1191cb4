using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Dalrotia.Oxygen.Ncp.Rest.Models
{
	/// <summary>
	///  Message manifest response - object model for the response coming back from the message manifest checker service. This can be used to serialize into JSON objects.
	/// </summary>
	public class MessageManifestResponse
	{

		/// <summary>
		///  The last updated timestamp provided by the server, or an error message, if the request failed (e.g. client Id does not have a subscription). Details are present to understand what caused the failure.
		/// </summary>
		[JsonProperty("requestStatus")]
		public RequestStatus RequestStatus { get; set; }

		/// <summary>
		///  List of campaign campaign message marketable messages, the campaign messages that are returned will be based on the environment targets that the client Id Is subscribed to and the version number on the server. Based on the response we can determine what we have to do next, do we need to request anymore information?
		/// </summary>
		[JsonProperty("messageManifestList")]
		public List<MessageManifestDetails> MessageManifestList { get; set; }

		/// <summary>
		///  Converts object to Json string
		/// </summary>
		/// <returns> In the format { "requestStatus": { "status": 200, "details": "Campaign available" }, "messageManifestList": [ { "messageRequestStatus": 1, "messageRequestStatusDetails": "Not yet requested|Latest campaign returned|Campaign updated available", "messageMtsId": "1111", "messageId": "1111", "messageType": "NCP_FUNNEL_EVENT|SCAN_START|SCAN_FINISH|SCAN_ALERTS", "messageSeverity": "Critical|Major|Minor|Warning|Information", "messageCategory": "SCAN_RESULT|PURCHASE|SECURE_BROWSING|PROMO|NEWS|SPEED_UP|PRIVACY|BLOCKING|CHRONIC_ACTION|ONE_TIME_ACTION","messageCategoryPriority": 1, "messageSuppressCategory" : ".*", "messageSource": "WIS | MTS", "messageStartDate": "2017-10-02 15:53:03 UTC", "messageEndDate": "2017-11-02 15:53:03 UTC", "messageHandler": { "evaluatorReference": { "evaluatorUrl": "/campaign/{campaign-id}/evaluators/v2/dalrotia.ncp.evaluators.js", "evaluatorName": "Evaluator", "contentType": "application/javascript", "contentLength": 167080, "contentDigest": "ce1dcf9e668485a4513ba7b6b25ca597df379f46544003877fb646c80496c8d8", "version": 4, "contentDate": 1541443861222 }, "bridgeReference": { "bridgeUrl": "/campaign/{campaign-id}/bridges/v2/DalrotiaBridge.js", "bridgeName": "DalrotiaBridge", "contentType": "application/javascript", "contentLength": 36827, "contentDigest": "e75efc29488ebb1ec8c004655b81762c34f27a0a1b2583a418d874f76b361a6d", "version": 1, "contentDate": 1541443848637 } }, "resources": { "variantId": 1111, "variantName": "Dashboard-Banner-flat|Default", "campaignMessageList": [ { "campaignMessageId": 1111, "campaignMessageClientLanguage": "en-US", "campaignMessageLanguage": "en-US", "campaignMessageTitle": "For Non-Subscribed Users", "campaignMessageMode": "MESSAGE", "campaignMessageDefault": true, "campaignMessageMaxFireCount": 1, "campaignMessageType": "SUBSCRIPTION_ALERT", "campaignMessageSeverity": "Critical|Major|Minor|Warning|Information", "campaignMessageSchedule": "ALWAYS", "campaignMessageDependency": { "url": "/campaign/{campaign-id}/campaignMessage/{campaignMessageId}/1.zip", "contentType": "application/zip", "contentLength": 9200, "contentDigest": "sha256Sum", "version": 1, "contentDate": 1512397285706 }, "campaignMessageRules": [ { "createTimestamp": 1512397285708, "functionExpression": "function(DalrotiaUser){ return !(DalrotiaUser.status == \"SUBSCRIBED\" || DalrotiaUser.status == \"FREE\"); }", "functionName": "allowMessageDisplay" } ] } ] } } ] }</returns>
		public override string ToString()
		{
			// Serialising the whole response cascades into every nested model, so the date fields
			// use the NCP text format while all other fields use Json.NET defaults.
			return JsonConvert.SerializeObject(this);
		}
	}
}
