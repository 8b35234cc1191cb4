namespace Dalrotia.Spotlight.Common.Interface.Services.TradeCompliance
{
	/// <summary>
	/// Unknown comes first, so an uninitialised value reads as not yet checked rather than as
	/// either final state.
	/// </summary>
	public enum TradeComplianceStatus
	{
		/// <summary>
		/// The status is not known yet.
		/// </summary>
		Unknown,

		/// <summary>
		/// The company does some business with the country (or Ip).
		/// </summary>
		NotCompliant,

		/// <summary>
		/// The company doesn't do business with the country (or Ip).
		/// </summary>
		Compliant
	}
}
