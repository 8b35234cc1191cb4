/*
 * Repair outcomes. QuarantineSucceeded equals Quarantined (0) and DeleteSucceeded equals Deleted
 * (1).
 */
namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk
{
    public enum RepairStatus
    {
        Quarantined,
        Deleted,
        Failed,
        QuarantineSucceeded = Quarantined,
        DeleteSucceeded = Deleted
    }
}
