/*
 * Successful and Success are 0, the four failure names are all 1, and NotSet is 2, so NotSet is
 * not the default.
 */
namespace Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts
{
    public enum ResultStateCode
    {
        Successful,
        Success = Successful,
        Failed,
        Error = Failed,
        Failure = Failed,
        NotOk = Failed,
        NotSet,
    }
}
