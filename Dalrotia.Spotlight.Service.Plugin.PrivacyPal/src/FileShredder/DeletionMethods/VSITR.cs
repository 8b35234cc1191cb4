/*
 * Defines a seven-pass overwrite of constant bytes only: 0x00 and 0xFF alternate for six passes,
 * then a last pass writes 0xAA. No pass uses random data, and MethodPasses returns the array
 * length, 7.
 */
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments;

namespace Dalrotia.Spotlight.Service.Plugin.PrivacyPal.FileShredder.DeletionMethods
{
    public class VSITR : DeletionMethod
    {
        public override DeletionMethodPass[] AllPasses => new[]
        {
            new DeletionMethodPass(WriteConstantBuffer, new byte[1] {0x00}),
            new DeletionMethodPass(WriteConstantBuffer, new byte[1] {0xFF}),
            new DeletionMethodPass(WriteConstantBuffer, new byte[1] {0x00}),
            new DeletionMethodPass(WriteConstantBuffer, new byte[1] {0xFF}),
            new DeletionMethodPass(WriteConstantBuffer, new byte[1] {0x00}),
            new DeletionMethodPass(WriteConstantBuffer, new byte[1] {0xFF}),
            new DeletionMethodPass(WriteConstantBuffer, new byte[1] {0xAA})
        };

        public override ShredderMethod ShredderMethod => ShredderMethod.VsItr;

        protected override int MethodPasses => AllPasses.Length;
    }
}
