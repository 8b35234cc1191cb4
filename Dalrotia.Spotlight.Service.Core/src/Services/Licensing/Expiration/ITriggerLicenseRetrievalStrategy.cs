namespace Dalrotia.Spotlight.Service.Core.Services.Licensing.Expiration
{
    /// <summary>
    /// The last paid licence as the stored trigger evaluations know it.
    /// </summary>
    public interface ITriggerLicenseRetrievalStrategy : IPaidLicenseRetrievalStrategy
    {
    }
}
