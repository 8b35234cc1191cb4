using System;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;

namespace Dalrotia.Spotlight.Common.Interface.Services.TradeCompliance.Ipc
{
	/// <summary>
	/// Event-based form of the trade compliance service, for use across process boundaries where
	/// reactive properties cannot be passed.
	/// </summary>
	public interface ITradeComplianceServiceBase
	{
		/// <summary>
		/// Raised when user confirms an embargo.
		/// </summary>
		event EventHandler<DefaultArgs> EmbargoActivated;

		/// <summary>
		/// Raised when trade compliance status changes.
		/// </summary>
		event EventHandler<StatusChangedArgs> StatusChanged;

		/// <summary>
		/// Returns response with current trade compliance status.
		/// </summary>
		GetStatusResponse GetStatus();

		/// <summary>
		/// Must be called to tell the service that embargo has been confirmed.
		/// The user has reacted to the warning and clicked on a button to confirm it.
		/// </summary>
		DefaultResponse OnEmbargoConfirmed();
	}
}
