/*
 * Registration data for one rig: its id, name, mining state, GPU name, three timestamps and wallet
 * address.
 */
using System;

namespace Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Interfaces.Supplemental
{
    public struct RigInfo
    {
        public RigId Id { get; set; }
        public string RigName { get; set; }
        public bool IsMining { get; set; }
        public string GpuName { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime RegistrationDate { get; set; }
        public DateTime LastModifiedDate { get; set; }
        public WalletAddress WalletId { get; set; }
    }
}
