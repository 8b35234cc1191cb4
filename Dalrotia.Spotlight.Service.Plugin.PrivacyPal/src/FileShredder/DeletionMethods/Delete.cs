namespace Dalrotia.Spotlight.Service.Plugin.PrivacyPal.FileShredder.DeletionMethods
{
    using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments;

    /// <summary>
    /// The method the shredder page of the UI asks for: one random pass (as BasicRandom) before the
    /// file is renamed and deleted.
    /// </summary>
    public class Delete : BasicRandom
    {
        public override ShredderMethod ShredderMethod => ShredderMethod.Delete;
    }
}
