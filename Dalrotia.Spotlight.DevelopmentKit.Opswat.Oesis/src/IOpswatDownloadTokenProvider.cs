namespace Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis
{
    /// <summary>
    /// The token the SDK's installer downloads are made with.
    /// </summary>
    public interface IOpswatDownloadTokenProvider
    {
        string Get();
    }
}
