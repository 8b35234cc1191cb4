/*
 * Defines a 35-pass overwrite: four random passes, 27 constant-pattern passes and four more random
 * passes. Each constant pass gives WriteConstantBuffer a one-byte or three-byte value, while
 * random passes carry no value.
 */
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments;

namespace Dalrotia.Spotlight.Service.Plugin.PrivacyPal.FileShredder.DeletionMethods
{
    public class Gutmann : DeletionMethod
    {
        /// <summary>
        /// A new array is built on every read. The constant passes run 0x55 and 0xAA, then three
        /// rotations of one three-byte value, then the sixteen bytes 0x00 to 0xFF in steps of 0x11.
        /// After that come the same three rotations again and three rotations of a second
        /// three-byte value.
        /// </summary>
        public override DeletionMethodPass[] AllPasses => new[]
        {
            new DeletionMethodPass(WriteRandom),
            new DeletionMethodPass(WriteRandom),
            new DeletionMethodPass(WriteRandom),
            new DeletionMethodPass(WriteRandom),
            new DeletionMethodPass(WriteConstantBuffer, new byte[1] {0x55}),
            new DeletionMethodPass(WriteConstantBuffer, new byte[1] {0xAA}),
            new DeletionMethodPass(WriteConstantBuffer, new byte[3] {0x92, 0x49, 0x24}),
            new DeletionMethodPass(WriteConstantBuffer, new byte[3] {0x49, 0x24, 0x92}),
            new DeletionMethodPass(WriteConstantBuffer, new byte[3] {0x24, 0x92, 0x49}),
            new DeletionMethodPass(WriteConstantBuffer, new byte[1] {0x00}),
            new DeletionMethodPass(WriteConstantBuffer, new byte[1] {0x11}),
            new DeletionMethodPass(WriteConstantBuffer, new byte[1] {0x22}),
            new DeletionMethodPass(WriteConstantBuffer, new byte[1] {0x33}),
            new DeletionMethodPass(WriteConstantBuffer, new byte[1] {0x44}),
            new DeletionMethodPass(WriteConstantBuffer, new byte[1] {0x55}),
            new DeletionMethodPass(WriteConstantBuffer, new byte[1] {0x66}),
            new DeletionMethodPass(WriteConstantBuffer, new byte[1] {0x77}),
            new DeletionMethodPass(WriteConstantBuffer, new byte[1] {0x88}),
            new DeletionMethodPass(WriteConstantBuffer, new byte[1] {0x99}),
            new DeletionMethodPass(WriteConstantBuffer, new byte[1] {0xAA}),
            new DeletionMethodPass(WriteConstantBuffer, new byte[1] {0xBB}),
            new DeletionMethodPass(WriteConstantBuffer, new byte[1] {0xCC}),
            new DeletionMethodPass(WriteConstantBuffer, new byte[1] {0xDD}),
            new DeletionMethodPass(WriteConstantBuffer, new byte[1] {0xEE}),
            new DeletionMethodPass(WriteConstantBuffer, new byte[1] {0xFF}),
            new DeletionMethodPass(WriteConstantBuffer, new byte[3] {0x92, 0x49, 0x24}),
            new DeletionMethodPass(WriteConstantBuffer, new byte[3] {0x49, 0x24, 0x92}),
            new DeletionMethodPass(WriteConstantBuffer, new byte[3] {0x24, 0x92, 0x49}),
            new DeletionMethodPass(WriteConstantBuffer, new byte[3] {0x6D, 0xB6, 0xDB}),
            new DeletionMethodPass(WriteConstantBuffer, new byte[3] {0xB6, 0xDB, 0x6D}),
            new DeletionMethodPass(WriteConstantBuffer, new byte[3] {0xDB, 0x6D, 0xB6}),
            new DeletionMethodPass(WriteRandom),
            new DeletionMethodPass(WriteRandom),
            new DeletionMethodPass(WriteRandom),
            new DeletionMethodPass(WriteRandom)
        };

        public override ShredderMethod ShredderMethod => ShredderMethod.Gutmann;

        /// <summary>
        /// Counts the array: 4 + 2 + 3 + 16 + 3 + 3 + 4 = 35 passes.
        /// </summary>
        protected override int MethodPasses => AllPasses.Length;
    }
}
