using System.Linq;
using Newtonsoft.Json;

namespace Dalrotia.Oxygen.Ncp.Rest.Models
{
	/// <summary>
	///  NCP Request status
	/// </summary>
	public class RequestStatus
	{

		/// <summary>
		///  This is the client issue request status - 200 default is success a higher value is a failure
		/// </summary>
		[JsonProperty("status")]
		public int? Status { get; set; }

		/// <summary>
		///  This is a string that contains some details around the success 200 or failure code from the server
		/// </summary>
		[JsonProperty("details")]
		public string Details { get; set; }

		/// <summary>
		///  Converts object to Json string
		/// </summary>
		/// <returns> In the format { "status": 200, "details": "Campaign available" }</returns>
		public override string ToString()
		{
			// A missing status is written as null rather than 200.
			return JsonConvert.SerializeObject(this);
		}
	}
}
