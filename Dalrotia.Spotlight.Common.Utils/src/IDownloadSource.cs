namespace Dalrotia.Spotlight.Common.Utils
{
    /// <summary>
    /// Where this installation came from, as the installer recorded it.
    /// </summary>
    public interface IDownloadSource
    {
        string Value { get; }

        bool IsBeta { get; }

        bool IsPublicBeta { get; }

        bool IsWindowsStore { get; }
    }
}
