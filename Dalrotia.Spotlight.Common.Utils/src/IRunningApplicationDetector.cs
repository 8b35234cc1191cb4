namespace Dalrotia.Spotlight.Common.Utils
{
    /// <summary>
    /// Tells whether a program runs on this machine, by its file name (for example
    /// ProductDefinitions.MainUiFileName).
    /// </summary>
    public interface IRunningApplicationDetector
    {
        bool IsApplicationRunning(string applicationFileName);
    }
}
