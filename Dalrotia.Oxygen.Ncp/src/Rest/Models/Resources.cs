using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Dalrotia.Oxygen.Ncp.Rest.Models
{
	/// <summary>
	///  NCP Text Message Object
	/// </summary>
	public class Resources
	{

		/// <summary>
		///  Variant Id. Variant Id represents a combination of resources or campaign messages that should work together e.g. Messages running at the same time in campaign would share the same variant id. This will be dependent on whether the resource is a silent event trigger or a presenter.
		/// </summary>
		[JsonProperty("variantId")]
		public int? VariantId { get; set; }

		/// <summary>
		///  The variant name for example, color banner background and text.
		/// </summary>
		[JsonProperty("variantName")]
		public string VariantName { get; set; }

		/// <summary>
		///  Campaign campaign message list containing details about which Campaign message content archive - campaign messages are groups of zip resources
		/// </summary>
		[JsonProperty("campaignMessageList")]
		public List<CampaignMessage> CampaignMessageList { get; set; }

		/// <summary>
		///  Converts object to Json string
		/// </summary>
		/// <returns> In the format { "variantId": 1111, "variantName": "Dashboard-Banner-flat|Default", "campaignMessageList": [ { "campaignMessageId": 1111, "campaignMessageClientLanguage": "en-US", "campaignMessageLanguage": "en-US", "campaignMessageTitle": "For Non-Subscribed Users", "campaignMessageMode": "MESSAGE", "campaignMessageDefault": true, "campaignMessageMaxFireCount": 1, "campaignMessageType": "SUBSCRIPTION_ALERT", "campaignMessageSeverity": "Critical|Major|Minor|Warning|Information", "campaignMessageSchedule": "ALWAYS", "campaignMessageDependency": { "url": "/campaign/{campaign-id}/campaignMessage/{campaignMessageId}/1.zip", "contentType": "application/zip", "contentLength": 9200, "contentDigest": "sha256Sum", "version": 1, "contentDate": 1512397285706 }, "campaignMessageRules": [ { "createTimestamp": 1512397285708, "functionExpression": "function(DalrotiaUser){ return !(DalrotiaUser.status == \"SUBSCRIBED\" || DalrotiaUser.status == \"FREE\"); }", "functionName": "allowMessageDisplay" } ] } ] }</returns>
		public override string ToString()
		{
			// A null CampaignMessageList serialises as null, not as an empty array.
			return JsonConvert.SerializeObject(this);
		}
	}
}
