/*
 * Applies an update for a complex product id, returning an outcome or an error result.
 */
namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient.UpdateFlow
{
    using Dalrotia.Functional;

    internal interface IUpdateStrategy
    {
        Result<UpdateOutcome, ErrorResult> Update(ComplexProductId id);
    }
}
