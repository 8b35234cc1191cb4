using System;

namespace Dalrotia.Spotlight.Common.Interface.Services.TradeCompliance.Ipc
{
	/// <summary>
	/// Trade compliance service for individual rules.
	/// </summary>
	public interface IFeatureTradeComplianceServiceBase
	{
		/// <summary>
		/// Raised when any of the rule's trade compliance status changes.
		/// </summary>
		event EventHandler<FeatureStatusChangedArgs> StatusChanged;

		/// <summary>
		/// Gets a rule's trade compliance status.
		/// </summary>
		GetFeatureStatusResponse GetStatus(GetFeatureStatusArgs args);
    }
}
