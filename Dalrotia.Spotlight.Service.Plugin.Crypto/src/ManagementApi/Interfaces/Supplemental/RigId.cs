/*
 * Typed wrapper around a rig id string, which keeps it distinct from other string ids.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Interfaces.Supplemental
{
    public struct RigId
    {
        public RigId(string value)
        {
            Value = value;
        }

        public string Value { get; set; }
    }
}
