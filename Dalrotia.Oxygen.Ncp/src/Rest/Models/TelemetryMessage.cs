using System.Collections.Generic;
using System.Linq;
using LiteDB;
using Newtonsoft.Json;

namespace Dalrotia.Oxygen.Ncp.Rest.Models
{
	/// <summary>
	///  Ncp Telemetry message
	/// </summary>
	public class TelemetryMessage
	{

		/// <summary>
		///  Dalrotia Product/Campaign internal identifier.
		/// </summary>
		[BsonId]
		[JsonProperty("messageId")]
		public string MessageId { get; set; }

		/// <summary>
		///  Telemetry domain to be part of the base url.
		/// </summary>
		[JsonProperty("ncpTelemetryDomain")]
		public string NcpTelemetryDomain { get; set; }

		/// <summary>
		///  Telemetry service endpoint and end point parameters
		/// </summary>
		[JsonProperty("resource")]
		public string Resource { get; set; }

		/// <summary>
		///  Query parameters in the UTF-8 URL encoded format
		/// </summary>
		[JsonProperty("query")]
		public string Query { get; set; }

		/// <summary>
		///  List of Http Headers name value pairs
		/// </summary>
		[JsonProperty("headers")]
		public List<HttpHeaderItem> Headers { get; set; }

		/// <summary>
		///  Unformatted http body
		/// </summary>
		[JsonProperty("payload")]
		public string Payload { get; set; }

		/// <summary>
		///  Retry Count
		/// </summary>
		[JsonProperty("retryCount")]
		public int RetryCount { get; set; }

		/// <summary>
		///  Overridden ToString property for converting NcpTelemetryMessage object to Json string
		/// </summary>
		/// <returns> Json string with the fields messageId, ncpTelemetryDomain, resource, query, headers, payload and retryCount.</returns>
		public override string ToString()
		{
			// Headers are written as an array of name/value objects; a null list is written as
			// null.
			return JsonConvert.SerializeObject(this);
		}

		/// <summary>
		///  Converts Json string to NcpTelemetryMessage
		/// </summary>
		/// <param name="json"> Json string.</param>
		/// <returns> NcpTelemetryMessage deserialized from json string.</returns>
		public static TelemetryMessage FromString(string json)
		{
			// Returns null for a JSON "null" input. MessageId is also the LiteDB document id
			// through BsonId, so it should be set before the message is stored.
			return JsonConvert.DeserializeObject<TelemetryMessage>(json);
		}
	}
}
