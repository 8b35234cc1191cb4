using Newtonsoft.Json;

namespace Dalrotia.Oxygen.Ncp.Rest.Models
{
	/// <summary>
	///  Container resource for evaluator and bridge reference
	/// </summary>
	public class MessageHandler
	{

		/// <summary>
		///  Javascript evaluator reference to be used to evaluate campaigns, this nested object is the status of the spoc evaluator on the server
		/// </summary>
		[JsonProperty("evaluatorReference")]
		public EvaluatorReference EvaluatorReference { get; set; }

		/// <summary>
		///  Callback bridge reference to be used to listen to platform events
		/// </summary>
		[JsonProperty("bridgeReference")]
		public BridgeReference BridgeReference { get; set; }

		/// <summary>
		///  Converts object to Json string
		/// </summary>
		/// <returns> In the format { "evaluatorReference": { "evaluatorUrl": "/campaign/{campaign-id}/evaluators/v2/dalrotia.ncp.evaluators.js", "evaluatorName": "Evaluator", "contentType": "application/javascript", "contentLength": 167080, "contentDigest": "ce1dcf9e668485a4513ba7b6b25ca597df379f46544003877fb646c80496c8d8", "version": 4, "contentDate": 1541443861222 }, "bridgeReference": { "bridgeUrl": "/campaign/{campaign-id}/bridges/v2/DalrotiaBridge.js", "bridgeName": "DalrotiaBridge", "contentType": "application/javascript", "contentLength": 36827, "contentDigest": "e75efc29488ebb1ec8c004655b81762c34f27a0a1b2583a418d874f76b361a6d", "version": 1, "contentDate": 1541443848637 } }</returns>
		public override string ToString()
		{
			// A missing evaluator or bridge reference serialises as null, so consumers reading
			// this JSON back must handle either branch being absent.
			return JsonConvert.SerializeObject(this);
		}
	}
}
