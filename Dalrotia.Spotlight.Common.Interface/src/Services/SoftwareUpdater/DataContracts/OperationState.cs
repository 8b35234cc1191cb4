/*
 * Marks an operation as running or finished; Running and InProgress are both 0.
 */
namespace Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts
{
    public enum OperationState
    {
        InProgress,
        Running = InProgress,
        Finished
    }
}
