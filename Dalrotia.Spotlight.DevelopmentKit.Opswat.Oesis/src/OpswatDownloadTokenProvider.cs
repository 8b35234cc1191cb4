using DryIocAttributes;

namespace Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis
{
    /// <summary>
    /// The download token is a credential of the SDK licence, which this tree does not carry (the
    /// setup configuration's pass key is left out the same way): installers are asked for without
    /// one, and the SDK vendor's servers decide what that gets.
    /// </summary>
    [ExportEx(typeof(IOpswatDownloadTokenProvider))]
    internal sealed class OpswatDownloadTokenProvider : IOpswatDownloadTokenProvider
    {
        public string Get() => null;
    }
}
