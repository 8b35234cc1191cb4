namespace Dalrotia.Spotlight.Service.Plugin.PrivacyPal.FileShredder.DeletionMethods
{
    using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments;

    /// <summary>
    /// The method the shredder page of the UI asks for: one random pass before the file is
    /// renamed and deleted.
    /// </summary>
    public class Delete : DeletionMethod
    {
        public override ShredderMethod ShredderMethod => ShredderMethod.Delete;

        public override DeletionMethodPass[] AllPasses => new[]
                                                          {
                                                              new DeletionMethodPass(WriteRandom, null)
                                                          };

        protected override int MethodPasses => AllPasses.Length;
    }
}
