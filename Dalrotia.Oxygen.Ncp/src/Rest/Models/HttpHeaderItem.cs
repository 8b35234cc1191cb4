using Newtonsoft.Json;

namespace Dalrotia.Oxygen.Ncp.Rest.Models
{
	/// <summary>
	///  Http Header Item
	/// </summary>
	public class HttpHeaderItem
	{

		/// <summary>
		///  Field Name
		/// </summary>
		[JsonProperty("name")]
		public string Name { get; set; }

		/// <summary>
		///  Field Value
		/// </summary>
		[JsonProperty("value")]
		public string Value { get; set; }
	}
}
