using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrotia.Oxygen.Ncp.Rest.Models
{
    /// <summary>
	///  NCP product event request.
	/// </summary>
   public class ProductEventRequest
    {   
        /// <summary>  Custom Source Event
       /// </summary> 
        [JsonProperty("source")]
        public string Source { get; set; } = DalrotiaSource;

        /// <summary>
        /// This is the default for Source. It is declared as a static readonly field rather than a
        /// const, and Source's initialiser reads it when each instance is built.
        /// </summary>
        public static readonly string DalrotiaSource = "dalrotia";

        /// <summary>
        /// An alternative value for Source that callers assign explicitly.
        /// </summary>
        public static readonly string SelsarexSource = "selsarex";

        /// <summary>
		///  Event name
		/// </summary>
        [JsonProperty("eventName")]
        public string EventName { get; set; }

        /// <summary>
		///  Product serial number
		/// </summary>
        [JsonProperty("psn")]
        public string ProductSerialNumber { get; set; }

        /// <summary>
		///  Product Id
		/// </summary>
        [JsonProperty("pid")]
        public string ProductId { get; set; }

        /// <summary>
		///  Functional EndpointId
		/// </summary>
        [JsonProperty("mid")]
        public string EndpointId { get; set; }

        /// <summary>
		///  Payload in json object
		/// </summary>
        [JsonProperty("payload")]
        public JObject Payload { get; set; }

        /// <summary>
        ///  Json representation of ProductEventRequest
        /// </summary>
        /// <returns> Json string.</returns>
        public override string ToString()
        {
            // Shares ToJson's indented, null-omitting output, so logging shows the same JSON that
            // is sent.
            return ToJson();
        }
        
        /// <summary>
		///  Json representation of ProductEventRequest using specific formatting
		/// </summary>
		/// <returns> Json string.</returns>
        public string ToJson()
        {
           // Null properties are dropped, so an unset psn, pid, mid or payload is left out of the
           // request rather than sent as null.
           return JsonConvert.SerializeObject(this, Formatting.Indented, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
        }
    }

    /// <summary>
    ///  NCP product event respose.
    /// </summary>
    public class ProductEventResponse
    {
        /// <summary>
	    ///  Product event response http status code
	    /// </summary>
        public HttpStatusCode StatusCode { get; set; }

        /// <summary>
	    ///  Product event response request status object
	    /// </summary>
        [JsonProperty("requestStatus")]
        public ProductEventResponseData RequestStatus { get; set; }
    }

    /// <summary>
    ///  NCP product event response request status.
    /// </summary>
    public class ProductEventResponseData
    {
        /// <summary>
	    ///  Product event response status
	    /// </summary>
        [JsonProperty("status")]
        public ProductEventResponseStatus Status { get; set; }

        /// <summary>
	    ///  Product event response request id
	    /// </summary>
        [JsonProperty("requestId")]
        public string RequestId { get; set; }
    }
}
