/*
 * Defines a seven-pass overwrite: one pass of 0xFF, one of 0x00, then five passes of random data;
 * MethodPasses counts the array, giving 7.
 */
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments;

namespace Dalrotia.Spotlight.Service.Plugin.PrivacyPal.FileShredder.DeletionMethods
{
    public class Schneier : DeletionMethod
    {
        public override DeletionMethodPass[] AllPasses => new[]
        {
            new DeletionMethodPass(WriteConstantBuffer, new byte[1] {0xFF}),
            new DeletionMethodPass(WriteConstantBuffer, new byte[1] {0x00}),
            new DeletionMethodPass(WriteRandom),
            new DeletionMethodPass(WriteRandom),
            new DeletionMethodPass(WriteRandom),
            new DeletionMethodPass(WriteRandom),
            new DeletionMethodPass(WriteRandom)
        };

        public override ShredderMethod ShredderMethod => ShredderMethod.Schneier;

        protected override int MethodPasses => AllPasses.Length;
    }
}
