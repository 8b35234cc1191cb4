using System;
using System.Linq;
using Newtonsoft.Json;

namespace Dalrotia.Oxygen.Ncp.Rest.Models
{
	/// <summary>
	///  Campaign campaignMessage dependencies that need to be fetched
	/// </summary>
	public class CampaignMessageDependency
	{

		/// <summary>
		///  The URL of the campaignMessage content that needs to be fetched based on the language of the campaign
		/// </summary>
		[JsonProperty("url")]
		public string Url { get; set; }

		/// <summary>
		///  The type of campaignMessage content, typically this is application/zip for campaign campaignMessage content results, but other types may be returned. This is based on the meta data of the information stored on the server.
		/// </summary>
		[JsonProperty("contentType")]
		public string ContentType { get; set; }

		/// <summary>
		///  The content length, in bytes, of the campaignMessage campaignMessage content archive. This content archive should match the content length first sent from the server.
		/// </summary>
		[JsonProperty("contentLength")]
		public int? ContentLength { get; set; }

		/// <summary>
		///  A HMAC of a concatenation of SHA256 hash of the individual files in the archive in lexicographic order, to check the data integrity of the campaign message archive file (zip).
		/// </summary>
		[JsonProperty("contentDigest")]
		public string ContentDigest { get; set; }

		/// <summary>
		///  The campaignMessage content version number, in integer format that can be incremented each time there is a change (0 is a not set). This is based on the campaign campaignMessage number found on the server. This identifies a version number for the archived campaignMessage as a whole unit and is separate the v1 and v2 evaluator version numbers. That is, this is the version of the campaign campaignMessage archive contents and not the individual file version numbers inside the archive.
		/// </summary>
		[JsonProperty("version")]
		public int? Version { get; set; }

		/// <summary>
		///  Is the campaign-campaignMessage archive content dependency that should be downloaded after receiving this NcpCampaign object. During a request for campaignMessage MessageResource, this content archive is separately fetched by the device by making a request to the server. This is a unix timestamp of milliseconds since midnight January 1, 1970, UTC.
		/// </summary>
		[JsonProperty("contentDate")]
		public long ContentDate { get; set; }

		/// <summary>
		///  Converts object to Json string
		/// </summary>
		/// <returns> In the format { "url": "/campaign/1111/campaignMessage/1111/1.zip", "contentType": "application/zip", "contentLength": 9200, "contentDigest": "SHA1sum", "version": 1, "contentDate": 1512397285706 }</returns>
		public override string ToString()
		{
			// Default settings, so an unset ContentLength or Version is written as null rather
			// than omitted, while ContentDate, being a long, is always written and is 0 when the
			// server did not send it.
			return JsonConvert.SerializeObject(this);
		}
	}
}
