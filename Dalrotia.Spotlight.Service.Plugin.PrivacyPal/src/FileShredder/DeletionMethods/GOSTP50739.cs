using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments;

namespace Dalrotia.Spotlight.Service.Plugin.PrivacyPal.FileShredder.DeletionMethods
{
    /// <summary>
    /// Two passes: a constant zero byte, then random data.
    /// </summary>
    public class GOSTP50739 : DeletionMethod
    {
        /// <summary>
        ///     HDD: - Simulates a GOST access control system (GOST R50739-95).
        ///     1x writing a value of 0 (zero)
        ///     1x writing a random Eight-bit-stream
        ///     More info http://www.cryptomuseum.com/crypto/russia/akvt/index.htm#s16
        /// </summary>
        public override ShredderMethod ShredderMethod => ShredderMethod.GOSTP50739;

        /// <summary>
        /// A new array on every read; MethodPasses counts it again.
        /// </summary>
        public override DeletionMethodPass[] AllPasses => new[]
        {
            new DeletionMethodPass(WriteConstantBuffer, new byte[1] {0x00}),
            new DeletionMethodPass(WriteRandom)
        };

        protected override int MethodPasses => AllPasses.Length;
    }
}
