using System;
using System.Reactive;

namespace Dalrotia.Spotlight.Common.Interface.Services.TradeCompliance
{
	/// <summary>
	/// Adds embargo confirmation on top of the status property it inherits.
	/// </summary>
	public interface ITradeComplianceService : ITradeComplianceStatusProvider
	{
		/// <summary>
		/// Gets an observable feed yielding a value if <see cref="ConfirmEmbargo"/> gets called while the status is <see cref="TradeComplianceStatus.NotCompliant"/>.
		/// </summary>
		IObservable<Unit> EmbargoActivationFeed { get; }

		/// <summary>
		/// Tell's TradeComplianceService about the embargo.
		/// </summary>
		void ConfirmEmbargo();
	}
}
