namespace Dalrotia.Spotlight.Service.Plugin.PrivacyPal.FileShredder.DeletionMethods
{
    using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments;

    /// <summary>
    /// Taken for every file on a solid state drive, whatever method was chosen: one random pass,
    /// as more passes do not reach cells the drive remaps; the drive is trimmed after the run.
    /// </summary>
    public class Ssd : DeletionMethod
    {
        public override ShredderMethod ShredderMethod => ShredderMethod.Ssd;

        public override DeletionMethodPass[] AllPasses => new[]
                                                          {
                                                              new DeletionMethodPass(WriteRandom, null)
                                                          };

        protected override int MethodPasses => AllPasses.Length;
    }
}
