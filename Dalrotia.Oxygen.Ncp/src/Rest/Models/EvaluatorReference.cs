using System;
using Newtonsoft.Json;

namespace Dalrotia.Oxygen.Ncp.Rest.Models
{
	/// <summary>
	///  Reference links to the evaluator code
	/// </summary>
	public class EvaluatorReference
	{

		/// <summary>
		///  The URL of the evaluator, used to load the evaluator, it is expected a HTTP GET with an accept header of application/zip will download a zip. This is unique per target and language e.g. /campaign/{campaign-id}/{target}/{language}. The URL provided allows generic routing; the present of the campaign id, target, language, version are optional and servers are expected to support such routing. E.g The following routes are supported by this end-point. GET campaign/{campaign}/{target}/evaluators/v2/dalrotia.ncp.evaluators.js
		/// </summary>
		[JsonProperty("evaluatorUrl")]
		public string EvaluatorUrl { get; set; }

		/// <summary>
		///  The evaluator's name
		/// </summary>
		[JsonProperty("evaluatorName")]
		public string EvaluatorName { get; set; }

		/// <summary>
		///  The type of evaluator content, typically this is application/javascript for evaluator results, but other types may be returned. This is based on the meta data of the information stored on the server.
		/// </summary>
		[JsonProperty("contentType")]
		public string ContentType { get; set; }

		/// <summary>
		///  The content length, in bytes, of the spoc evaluator content
		/// </summary>
		[JsonProperty("contentLength")]
		public int? ContentLength { get; set; }

		/// <summary>
		///  A HMAC of a concatenation of SHA256 hash of the individual files in the archive in lexicographic order, to check the data integrity of the campaign message archive file (zip).
		/// </summary>
		[JsonProperty("contentDigest")]
		public string ContentDigest { get; set; }

		/// <summary>
		///  The campaign message content version number, e.g. 1, 2 or 3 etcetera, based on campaign message number which is incremented each time there is a change to the campaign message
		/// </summary>
		[JsonProperty("version")]
		public int? Version { get; set; }

		/// <summary>
		///  Is the spoc evaluator content dependency that should be downloaded after receiving this NcpCampaign object. During a request for campaign MessageResource, this content archive is separately fetched by the device by making a request to the server. This is a unix timestamp of milliseconds since midnight January 1, 1970, UTC.
		/// </summary>
		[JsonProperty("contentDate")]
		public long ContentDate { get; set; }

		/// <summary>
		///  Converts object to Json string
		/// </summary>
		/// <returns> In the format { "evaluatorUrl": "/campaign/1111/evaluators/v2/dalrotia.ncp.evaluators.js", "evaluatorName": "Evaluator", "contentType": "application/javascript", "contentLength": 9200, "contentDigest": "SHA1sum", "version": 2, "contentDate": 1512397285706}</returns>
		public override string ToString()
		{
			// Nullable ContentLength and Version are written as null when missing; ContentDate
			// defaults to 0 and is always written.
			return JsonConvert.SerializeObject(this);
		}
	}
}
