/*
 * Carries a stats interval as an integer.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Interfaces.Supplemental
{
    public struct UpdateRigStats
    {
        public int StatsInterval { get; set; }
    }
}
