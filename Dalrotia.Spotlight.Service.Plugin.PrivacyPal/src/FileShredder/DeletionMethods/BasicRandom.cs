/*
 * Describes a single-pass shred that overwrites the content with random data, offered as
 * ShredderMethod.BasicRandom.
 */
namespace Dalrotia.Spotlight.Service.Plugin.PrivacyPal.FileShredder.DeletionMethods
{
    using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments;

    public class BasicRandom : DeletionMethod
    {
        public override ShredderMethod ShredderMethod => ShredderMethod.BasicRandom;

        public override DeletionMethodPass[] AllPasses => new[]
                                                          {
                                                              // This method does 1 pass.
                                                              new DeletionMethodPass(WriteRandom, null)
                                                          };

        /// <summary>
        /// The pass count comes from the array length, so it always matches the passes listed
        /// above.
        /// </summary>
        protected override int MethodPasses => AllPasses.Length;

    }
}
