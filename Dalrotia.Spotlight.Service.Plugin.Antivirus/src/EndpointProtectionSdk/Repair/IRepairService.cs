/*
 * Runs a repair asynchronously, and the repair can be cancelled through the token.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk.Repair
{
    internal interface IRepairService
    {
        Task RepairAsync(CancellationToken ct);
    }
}
