/*
 * Rig management calls keyed by Selsarex account id and rig id. They register a rig or update it
 * with its mining state, name and GPU, push a hash rate, read the stats of one rig or of all rigs,
 * and delete one rig or all of them.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Service.Plugin.Crypto.GPU;
using Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Interfaces.Supplemental;

namespace Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Interfaces
{
    public interface IPerformance
    {
        Task<RigInfo> RegisterRigAsync(SelsarexAccountId selsarexGuid, RigId rigId, bool isMining, string rigName, IGpuAdapter gpu);
        Task<bool> UpdateRigAsync(SelsarexAccountId selsarexGuid, RigId rigId, bool isMining, string rigName = null, IGpuAdapter gpu = null);
        Task<int> UpdateRigStatsAsync(SelsarexAccountId selsarexGuid, RigId rigId, double hashRate);
        Task<IEnumerable<RigStats>> GetAllRigsAsync(SelsarexAccountId selsarexGuid);
        Task<RigStats> GetSingleRigAsync(SelsarexAccountId selsarexGuid, RigId rigId);
        Task DeleteSingleRigAsync(SelsarexAccountId selsarexGuid, RigId rigId);
        Task DeleteAllRigsAsync(SelsarexAccountId selsarexGuid);
    }
}
