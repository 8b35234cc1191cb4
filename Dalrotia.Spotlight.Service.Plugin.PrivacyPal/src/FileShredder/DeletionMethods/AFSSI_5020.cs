namespace Dalrotia.Spotlight.Service.Plugin.PrivacyPal.FileShredder.DeletionMethods
{
    using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments;

    public class AFSSI_5020 : DeletionMethod
    {
        public override ShredderMethod ShredderMethod => ShredderMethod.Afssi;

        public override DeletionMethodPass[] AllPasses
        {
            get
            {
                // The random value is drawn once per read of AllPasses, and only its low byte is
                // used, e.g. 0x1234ABCD gives 0xCD.
                var rndmValue = PseudoRandomGenManager.Instance.GetSelectedRndmGen().Next();
                return new[]
                {
                    // This method does 3 passes. The first writes 0x00, the second 0x01 and the last the least significant byte of a random value.
                    new DeletionMethodPass(WriteConstantBuffer, new byte[] { 0 }),
                    new DeletionMethodPass(WriteConstantBuffer, new byte[] { 1 }),
                    new DeletionMethodPass(WriteConstantBuffer, new[] { (byte)(rndmValue & 0xFF) })
                };
            }
        }

        /// <summary>
        /// Every call builds a new pass array and draws a new random value; the count is always 3.
        /// </summary>
        protected override int MethodPasses => AllPasses.Length;

    }
}
