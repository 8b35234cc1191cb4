/*
 * Typed wrapper for the Selsarex account identifier, held as a guid string.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Interfaces.Supplemental
{
    public struct SelsarexAccountId
    {
        public SelsarexAccountId(string guid)
        {
            Guid = guid;
        }

        public string Guid { get; set; }
    }
}
