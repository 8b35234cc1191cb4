/*
 * Defines a seven-pass overwrite: 0x00, 0xFF, random data, one byte taken from a random draw, then
 * 0x00, 0xFF and random data again.
 */
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments;

namespace Dalrotia.Spotlight.Service.Plugin.PrivacyPal.FileShredder.DeletionMethods
{
    public class DoDMethod7P : DeletionMethod
    {
        /// <summary>
        ///     Simulates the DoD Method shredding method
        ///     More info http://www.killdisk.com/wipingstandards.htm (4 DoD 5220.22-M (E))
        /// </summary>
        public override ShredderMethod ShredderMethod => ShredderMethod.DoDMethod7P;

        public override DeletionMethodPass[] AllPasses
        {
            get
            {
                // Each read of AllPasses draws a new value, and pass four writes its bits 8 to 15:
                // a draw of 0x12345678 gives 0x56. MethodPasses also reads AllPasses and so spends
                // a draw of its own.
                var val = PseudoRandomGenManager.Instance.GetSelectedRndmGen().Next();

                // returns 7 passes
                return new[]
                {
                    new DeletionMethodPass(WriteConstantBuffer, new byte[1] {0x00}),
                    new DeletionMethodPass(WriteConstantBuffer, new byte[1] {0xFF}),
                    new DeletionMethodPass(WriteRandom),
                    new DeletionMethodPass(WriteConstantBuffer, new[] {(byte) ((val >> 8) & 0xFF)}),
                    new DeletionMethodPass(WriteConstantBuffer, new byte[1] {0x00}),
                    new DeletionMethodPass(WriteConstantBuffer, new byte[1] {0xFF}),
                    new DeletionMethodPass(WriteRandom)
                };
            }
        }

        protected override int MethodPasses => AllPasses.Length;
    }
}
