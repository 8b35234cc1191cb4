namespace Dalrotia.Spotlight.Common.Utils
{
    /// <summary>
    /// The processor architecture of the operating system.
    /// </summary>
    public enum OperatingSystemPlatform
    {
        Unknown,
        X86,
        X64,
        Arm64
    }
}
