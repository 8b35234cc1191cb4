using Dalrotia.Spotlight.Core.Reactive;

namespace Dalrotia.Spotlight.Common.Interface.Services.TradeCompliance
{
	/// <summary>
	/// Read-only view of the product-wide compliance status, shared by anything that only needs to
	/// watch it.
	/// </summary>
	public interface ITradeComplianceStatusProvider
	{
		/// <summary>
		/// Gets the compliance status of the product (whether it is violating any trade laws).
		/// </summary>
		/// <remarks>
		/// The status could be <see cref="TradeComplianceStatus.Unknown"/> for a while until the check is done.
		/// Possible final states would be <see cref="TradeComplianceStatus.Compliant"/> and <see cref="TradeComplianceStatus.NotCompliant"/>.
		/// <para>
		/// When the status is <see cref="TradeComplianceStatus.Compliant"/>, all functioning should occur normally.
		/// </para>
		/// <para>
		/// When the status is <see cref="TradeComplianceStatus.NotCompliant"/>, the user's network traffic is blocked.
		/// The machine would have no internet.
		/// </para>
		/// </remarks>
		IReactiveProperty<TradeComplianceStatus> Status { get; }
	}
}
