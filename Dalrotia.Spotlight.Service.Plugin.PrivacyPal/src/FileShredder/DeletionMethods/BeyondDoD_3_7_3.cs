/*
 * Describes the BeyondDoD shred as thirteen overwrite passes: random data, constant 0x00 and 0xFF
 * fills, and one fill with a byte taken from a random value. Each pass pairs a write routine with
 * either a constant buffer or null when the routine writes random data.
 */
namespace Dalrotia.Spotlight.Service.Plugin.PrivacyPal.FileShredder.DeletionMethods
{
    using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments;

    public class BeyondDoD_3_7_3 : DeletionMethod
    {
        #region Deletion method

        public override DeletionMethodPass[] AllPasses
        {
            get
            {
                // A fresh random value is drawn each time AllPasses is read, so two reads can give
                // different seventh passes. Bits 8 to 15 become that fill byte: 0x12AB34 gives
                // 0xAB.
                var rndmValue = PseudoRandomGenManager.Instance.GetSelectedRndmGen().Next();

                return new[]
                {
                    new DeletionMethodPass(WriteRandom, null),
                    new DeletionMethodPass(WriteRandom, null),
                    new DeletionMethodPass(WriteRandom, null),
                    new DeletionMethodPass(WriteConstantBuffer, new byte[] { 0 }),
                    new DeletionMethodPass(WriteConstantBuffer, new byte[] { 0xFF }),
                    new DeletionMethodPass(WriteRandom, null),
                    new DeletionMethodPass(WriteConstantBuffer, new[] { (byte)((rndmValue & 0xFF00) >> 8) }),
                    new DeletionMethodPass(WriteConstantBuffer, new byte[] { 0 }),
                    new DeletionMethodPass(WriteConstantBuffer, new byte[] { 0xFF }),
                    new DeletionMethodPass(WriteRandom, null),
                    new DeletionMethodPass(WriteRandom, null),
                    new DeletionMethodPass(WriteRandom, null),
                    new DeletionMethodPass(WriteRandom, null)
                };
            }
        }

        public override ShredderMethod ShredderMethod => ShredderMethod.BeyondDoD;

        /// <summary>
        /// Reading AllPasses builds a new array each time, and only its length is used here.
        /// </summary>
        protected override int MethodPasses => AllPasses.Length;
        #endregion
    }
}
