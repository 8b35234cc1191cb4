/*
 * Defines a three-pass overwrite: the byte 0x01, its bitwise complement, then random data.
 */
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments;

namespace Dalrotia.Spotlight.Service.Plugin.PrivacyPal.FileShredder.DeletionMethods
{
    public class NAVSO_P_5239_26_RLL : DeletionMethod
    {
        public override DeletionMethodPass[] AllPasses
        {
            get
            {
                // ~one promotes to int and gives -2; the unchecked cast keeps the low byte, 0xFE.
                const byte one = 0x01;

                // returns 3 passes
                return new[]
                {
                    new DeletionMethodPass(WriteConstantBuffer, new[] {one}),
                    new DeletionMethodPass(WriteConstantBuffer, new[] {unchecked((byte) ~one)}),
                    new DeletionMethodPass(WriteRandom)
                };
            }
        }

        public override ShredderMethod ShredderMethod => ShredderMethod.NavsoP523926RLL;
        protected override int MethodPasses => AllPasses.Length;
    }
}
