namespace Dalrotia.Spotlight.Common.Utils
{
    /// <summary>
    /// Virtual-key codes (VK_*) that keyboard message filters compare against.
    /// </summary>
    public enum VirtualKeys
    {
        Back = 0x08,
        F5 = 0x74
    }
}
