using System.Collections.Generic;
using Newtonsoft.Json;

namespace Dalrotia.Oxygen.Ncp.Rest.Models
{
	/// <summary>
	///  A campaign campaignMessage represents a response to an event defined by the evaluator
	/// </summary>
	public class CampaignMessage
	{

		/// <summary>
		///  The Unique id of the campaign campaignMessage
		/// </summary>
		[JsonProperty("campaignMessageId")]
		public int? CampaignMessageId { get; set; }

		/// <summary>
		///  The user's language that this campaign campaignMessage item is intended for
		/// </summary>
		[JsonProperty("campaignMessageClientLanguage")]
		public string CampaignMessageClientLanguage { get; set; }

		/// <summary>
		///  The campaignMessage language that this campaign campaignMessage item is intended for
		/// </summary>
		[JsonProperty("campaignMessageLanguage")]
		public string CampaignMessageLanguage { get; set; }

		/// <summary>
		///  The campaignMessage title that this campaign campaignMessage item is intended for
		/// </summary>
		[JsonProperty("campaignMessageTitle")]
		public string CampaignMessageTitle { get; set; }

		/// <summary>
		///  The type of Campaign campaignMessage type to be delivered
		/// </summary>
		[JsonProperty("campaignMessageMode")]
		public string CampaignMessageMode { get; set; }

		/// <summary>
		///  Is the campaign campaignMessage default language list.
		/// </summary>
		[JsonProperty("campaignMessageDefault")]
		public bool? CampaignMessageDefault { get; set; }

		/// <summary>
		///  Maximum number of times the campaign can fire
		/// </summary>
		[JsonProperty("campaignMessageMaxFireCount")]
		public int CampaignMessageMaxFireCount { get; set; }

		/// <summary>
		///  The type of the campaign campaignMessage
		/// </summary>
		[JsonProperty("campaignMessageType")]
		public string CampaignMessageType { get; set; }

		/// <summary>
		///  Campaign severity
		/// </summary>
		[JsonProperty("campaignMessageSeverity")]
		public string CampaignMessageSeverity { get; set; }

		/// <summary>
		///  Campaign schedule
		/// </summary>
		[JsonProperty("campaignMessageSchedule")]
		public string CampaignMessageSchedule { get; set; }

		/// <summary>
		///  Campaign campaignMessage dependency
		/// </summary>
		[JsonProperty("campaignMessageDependency")]
		public CampaignMessageDependency CampaignMessageDependency { get; set; }

		/// <summary>
		///  Campaign campaignMessage rules
		/// </summary>
		[JsonProperty("campaignMessageRules")]
		public List<CampaignMessageRule> CampaignMessageRules { get; set; }

		/// <summary>
		///  Converts object to Json string
		/// </summary>
		/// <returns> In the format { "campaignMessageId": 1111, "campaignMessageClientLanguage": "en-US", "campaignMessageLanguage": "en-US", "campaignMessageTitle": "For Non-Subscribed Users", "campaignMessageMode": "MESSAGE", "campaignMessageDefault": true, "campaignMessageMaxFireCount": 1, "campaignMessageType": "SUBSCRIPTION_ALERT", "campaignMessageSeverity": "Critical|Major|Minor|Warning|Information", "campaignMessageSchedule": "ALWAYS", "campaignMessageDependency": { "url": "/campaign/1111/campaignMessage/1111/1.zip", "contentType": "application/zip", "contentLength": 9200, "contentDigest": "SHA1sum", "version": 1, "contentDate": 1512397285706 }, "campaignMessageRules": [ { "createTimestamp": 1512397285708, "functionExpression": "function(DalrotiaUser){ return !(DalrotiaUser.status == \"SUBSCRIBED\" || DalrotiaUser.status == \"FREE\"); }", "functionName": "allowMessageDisplay" } ] }</returns>
		public override string ToString()
		{
			// Serialises with default Json.NET settings, so null properties are written as
			// explicit nulls and no converter beyond the property attributes is applied.
			return JsonConvert.SerializeObject(this);
		}
	}
}
