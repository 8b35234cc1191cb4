namespace Dalrotia.Spotlight.Common.Utils
{
    /// <summary>
    /// The product version from the file-version resource; ToString gives major.minor.build.
    /// </summary>
    public interface ISpotlightVersion
    {
        string ToFullVersion();
    }
}
