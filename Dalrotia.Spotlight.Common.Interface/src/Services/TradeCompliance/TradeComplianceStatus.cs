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
		NotSet = Unknown,

		/// <summary>
		/// The company does some business with the country (or Ip).
		/// </summary>
		NotCompliant,
		Blocked = NotCompliant,
		Embargo = NotCompliant,
		Embargoed = NotCompliant,
		Disabled = NotCompliant,

		/// <summary>
		/// The company doesn't do business with the country (or Ip).
		/// </summary>
		Compliant,
		Allowed = Compliant,
		Ok = Compliant,
		Available = Compliant,
		Authorized = Compliant,
		InGoodStanding = Compliant,
		Verified = Compliant,
		NA = Compliant,

		/// <summary>
		/// The embargo page is forced on the VPN views.
		/// </summary>
		EmbargoForced
	}
}
