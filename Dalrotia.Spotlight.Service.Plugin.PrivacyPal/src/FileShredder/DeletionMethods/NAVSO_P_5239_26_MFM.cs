/*
 * Defines a three-pass overwrite: the byte 0x01, a four-byte value built from int.MaxValue, then
 * random data.
 */
using System;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments;

namespace Dalrotia.Spotlight.Service.Plugin.PrivacyPal.FileShredder.DeletionMethods
{
    public class NAVSO_P_5239_26_MFM : DeletionMethod
    {
        public override DeletionMethodPass[] AllPasses
        {
            get
            {
                const byte one = 0x01;
                // BitConverter.GetBytes(int.MaxValue) yields four bytes in machine byte order, FF
                // FF FF 7F on little-endian hardware.
                const int max = int.MaxValue;

                // returns 3 passes
                return new[]
                {
                    new DeletionMethodPass(WriteConstantBuffer, new[] {one}),
                    new DeletionMethodPass(WriteConstantBuffer, BitConverter.GetBytes(max)),
                    new DeletionMethodPass(WriteRandom)
                };
            }
        }

        public override ShredderMethod ShredderMethod => ShredderMethod.NavsoP523926MFM;
        protected override int MethodPasses => AllPasses.Length;
    }
}
