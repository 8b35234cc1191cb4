/*
 * Says whether a product is current; NotUpToDate and UpdateAvailable are aliases equal to Outdated
 * (1).
 */
namespace Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts
{
    public enum ProductState
    {
        UpToDate,
        Outdated,
        NotUpToDate = Outdated,
        UpdateAvailable = Outdated
    }
}
