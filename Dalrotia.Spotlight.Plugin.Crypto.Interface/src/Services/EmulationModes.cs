/*
 * Flag set whose bits combine into a description of an emulated environment, with composite
 * members defined as unions of single bits.
 */
using System;

namespace Dalrotia.Spotlight.Plugin.Crypto.Interface.Services
{
    [Flags]
    public enum EmulationModes
    {
        Disable = 0x0000,
        SupportedGpu = 0x0001,
        UnsupportedGpu = 0x0002,
        SupportedRegion = 0x0004,
        UnsupportedRegion = 0x0008,
        Registered = 0x0010,
        Unregistered = 0x0020,

        /// <summary>
        /// Equals 0x0015, the bits 0x0001, 0x0004 and 0x0010 together.
        /// </summary>
        WasteEnergy = SupportedGpu | SupportedRegion | Registered,
        MockService = 0x1000,

        UIDemo = MockService | Registered | SupportedRegion,
        /// <summary>
        /// Default is zero, so it sets no bit and HasFlag(Default) is true for any value.
        /// </summary>
        Default = Disable

    }
}
