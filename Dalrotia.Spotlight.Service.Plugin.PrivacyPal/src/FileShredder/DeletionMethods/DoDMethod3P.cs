/*
 * Describes the three-pass DoD shred: a 0x00 fill, then a 0xFF fill, then random data, offered as
 * ShredderMethod.DoD3P.
 */
namespace Dalrotia.Spotlight.Service.Plugin.PrivacyPal.FileShredder.DeletionMethods
{
    using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments;

    public class DoDMethod3P : DeletionMethod
    {
        public override DeletionMethodPass[] AllPasses => new[]
                                                          {
                                                              // This method does 3 passes.
                                                              new DeletionMethodPass(WriteConstantBuffer, new byte[] { 0 }),
                                                              new DeletionMethodPass(WriteConstantBuffer, new byte[] { 0xff }),
                                                              new DeletionMethodPass(WriteRandom, null)
                                                          };

        public override ShredderMethod ShredderMethod => ShredderMethod.DoD3P;

        /// <summary>
        /// AllPasses builds a new array on every read, so this always returns its length, here 3.
        /// </summary>
        protected override int MethodPasses => AllPasses.Length;

    }
}
