using Newtonsoft.Json;

namespace Dalrotia.Oxygen.Ncp.Rest.Models
{
	/// <summary>
	///  A Campaign campaignMessage Rule
	/// </summary>
	public class CampaignMessageRule
	{

		/// <summary>
		///  The create timestamp of the campaign campaignMessage rule - a unix timestamp of milliseconds since midnight January 1, 1970, UTC.
		/// </summary>
		[JsonProperty("createTimestamp")]
		public long CreateTimestamp { get; set; }

		/// <summary>
		///  The full javascript function expression.
		/// </summary>
		[JsonProperty("functionExpression")]
		public string FunctionExpression { get; set; }

		/// <summary>
		///  The name of the function in the expression e.g. 'function allowMessageDisplay(x)'.
		/// </summary>
		[JsonProperty("functionName")]
		public string FunctionName { get; set; }

		/// <summary>
		///  Converts object to Json string
		/// </summary>
		/// <returns> In the format { "createTimestamp": 1512397285708, "functionExpression": "function(DalrotiaUser){ return !(DalrotiaUser.status == \"SUBSCRIBED\" || DalrotiaUser.status == \"FREE\"); }", "functionName": "allowMessageDisplay" }</returns>
		public override string ToString()
		{
			// CreateTimestamp is a long and is written as 0 when absent; the function expression
			// is written as an escaped JSON string, not evaluated.
			return JsonConvert.SerializeObject(this);
		}
	}
}
