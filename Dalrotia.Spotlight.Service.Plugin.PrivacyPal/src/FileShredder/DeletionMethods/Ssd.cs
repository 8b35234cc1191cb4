namespace Dalrotia.Spotlight.Service.Plugin.PrivacyPal.FileShredder.DeletionMethods
{
    using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments;

    /// <summary>
    /// Taken for every file on a solid state drive, whatever method was chosen: one random pass (as
    /// BasicRandom), as more passes do not reach cells the drive remaps; the drive is trimmed after
    /// the run.
    /// </summary>
    public class Ssd : BasicRandom
    {
        public override ShredderMethod ShredderMethod => ShredderMethod.Ssd;
    }
}
