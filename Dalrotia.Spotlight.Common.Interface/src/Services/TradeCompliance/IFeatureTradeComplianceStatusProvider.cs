using Dalrotia.Spotlight.Core.Reactive;

namespace Dalrotia.Spotlight.Common.Interface.Services.TradeCompliance
{
	/// <summary>
	/// Provides a reactive property for status updates of features.
	/// </summary>
	public interface IFeatureTradeComplianceStatusProvider
	{
		/// <summary>
		/// Gets the status of a feature.
		/// </summary>
		/// <param name="featureName">
		/// Name of the feature. It may be any arbitrary name as long as it is unique.
		/// </param>
		/// <returns>
		/// Feature status.
		/// </returns>
		/// <remarks>
		/// The property will have status value as <see cref="TradeComplianceStatus.Unknown"/> until the status could be obtained.
		/// After a status check is done, the property is updated with the actual compliance status, either with <see cref="TradeComplianceStatus.Compliant"/>
		/// or with <see cref="TradeComplianceStatus.NotCompliant"/>.
		/// </remarks>
		IReactiveProperty<TradeComplianceStatus> GetStatus(string featureName);
	}
}
